using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's clubs: one equipped club per terrain, kept in the clubs slot of the player's
/// equipped items. The club in use gives its stat levels to the player's ball.
/// </summary>
public class ClubsManager : MonoBehaviour
{
    // The tiers whose level unlocks the sand and the ice clubs; the grass club is always unlocked.
    public const int SAND_TIER_ID = 100;
    public const int ICE_TIER_ID = 200;

    readonly Dictionary<int, Club> clubs = new Dictionary<int, Club>();

    List<int> EquippedClubs
    {
        get { return Manager<PlayerCustomizationDataManager>.Get().GetCustomizationHandlerForSlot(CustomizationConstants.CustomizationItemSlotType.CLUBS).List; }
    }

    public Club GetClub(int id)
    {
        Club club;
        if (!clubs.TryGetValue(id, out club))
        {
            ClubConfig config = ConfigurationManager.Instance.ClubConfigs.GetClubConfig(id);
            if (config == null)
            {
                return null;
            }
            club = new Club(config);
            clubs[id] = club;
        }
        return club;
    }

    public void EquipClub(int id)
    {
        Club club = GetClub(id);
        if (club == null)
        {
            return;
        }
        EquippedClubs.RemoveAll(other =>
        {
            Club equipped = GetClub(other);
            return equipped != null && equipped.Terrain == club.Terrain;
        });
        EquippedClubs.Add(id);
    }

    public Club GetEquippedClubForTerrainType(TerrainType terrain)
    {
        foreach (int id in EquippedClubs)
        {
            Club club = GetClub(id);
            if (club != null && club.Terrain == terrain)
            {
                return club;
            }
        }
        return null;
    }

    public bool IsClubTypeUnlocked(TerrainType terrain)
    {
        if (terrain == TerrainType.Grass)
        {
            return true;
        }
        int tierId = terrain == TerrainType.Sand ? SAND_TIER_ID : ICE_TIER_ID;
        return PlayerData.Instance.ActivityDetails.Level >= ConfigurationManager.Instance.TiersConfigs.TiersConfigByID[tierId].LevelLock;
    }

    public void UtilizeClub(TerrainType terrain)
    {
        Club club = GetEquippedClubForTerrainType(terrain);
        if (club != null)
        {
            SetStats(club.Config.Stats);
        }
    }

    public void SetStatsForGoldenShot(int[] stats)
    {
        SetStats(stats);
    }

    static void SetStats(int[] levels)
    {
        GameManager.Instance.ThePlayer.PlayerClubStatHandler.Levels = Array.ConvertAll(levels, level => level - 1);
    }
}

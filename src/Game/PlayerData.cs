/*
 * Keeps the logged-in player's data in one lazily created instance. OnUserInfoResponse copies a
 * server user_data into the core and activity details and hands the equipped items to the
 * customization holder. UserProducts counts owned lucky shots and raises a shared event on every
 * change.
 */
using System;
using UnityEngine;
using golf;

/// <summary>
/// The logged-in player's data: the id of the session, the details of the user info and the
/// products owned.
/// </summary>
public class PlayerData
{
    private static PlayerData instance;

    public static PlayerData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerData();
            }
            return instance;
        }
    }

    public string Id { get; set; }
    public CoreUserDetails CoreDetails { get; private set; }
    public GameActivityUserDetails ActivityDetails { get; private set; }
    public UserProducts UserProducts { get; private set; }
    public readonly Sprite DefaultAvatarSprite = new Sprite();

    /// <summary>
    /// Private, so the only instance comes from Instance; the detail objects exist from the start,
    /// so readers get default values before any user info arrives.
    /// </summary>
    private PlayerData()
    {
        CoreDetails = new CoreUserDetails();
        ActivityDetails = new GameActivityUserDetails();
        UserProducts = new UserProducts();
    }

    /// <summary>
    /// Overwrites the listed fields on each response; PlayerData.Id is not set here.
    /// </summary>
    public void OnUserInfoResponse(user_data data)
    {
        CoreDetails.Id = data.user_id;
        CoreDetails.DisplayNameRaw = data.display_name;

        ActivityDetails.CountryCode = data.country_code;
        ActivityDetails.Level = data.level;
        ActivityDetails.TotalWinnings = data.total_winnings;
        ActivityDetails.WinStreak = data.win_streak;
        ActivityDetails.BestWinStreak = data.best_win_streak;
        ActivityDetails.GamesPlayed = data.games_played;
        ActivityDetails.GamesWon = data.games_won;
        ActivityDetails.BestRankGlobal = data.best_rank_global;
        ActivityDetails.BestRankCountry = data.best_rank_country;
        ActivityDetails.HolesInOne = data.holes_in_one;
        // Manager finds a scene component or creates a plain instance on first use, so the holder
        // exists even when nothing created it before.
        Manager<CustomizationDataHolder>.Get().ReadPlayerDataFromServer(data.equipped_items);
    }
}

public class CoreUserDetails
{
    public string Id;
    public string DisplayNameRaw;

    public string DisplayName
    {
        get { return BuildDisplayName(DisplayNameRaw); }
    }

    /// <summary>
    /// The name shown for a raw name: trimmed, and "Guest" when there is none.
    /// </summary>
    public static string BuildDisplayName(string rawName)
    {
        // "  Ann " gives "Ann"; null, "" or "   " give "Guest".
        return string.IsNullOrWhiteSpace(rawName) ? "Guest" : rawName.Trim();
    }
}

public class GameActivityUserDetails
{
    public string CountryCode;
    public int Level;
    public int TotalWinnings;
    public int WinStreak;
    public int BestWinStreak;
    public int GamesPlayed;
    public int GamesWon;
    public int BestRankGlobal;
    public int BestRankCountry;
    public int HolesInOne;
}

public class UserProducts
{
    /// <summary>
    /// Static, so subscribers hear changes from any UserProducts instance.
    /// </summary>
    public static event Action changeLuckyShotDelegate;

    private int luckyShotsOwned;

    public int GetLuckyShotsOwned()
    {
        return luckyShotsOwned;
    }

    /// <summary>
    /// The delta is added as given, so a negative delta lowers the count.
    /// </summary>
    public void UpdateLuckyShotOwned(int delta)
    {
        luckyShotsOwned += delta;
        // With no subscribers the event is null and invoking it would throw.
        if (changeLuckyShotDelegate != null)
        {
            changeLuckyShotDelegate();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Counts the achievement events of the game by kind, and keeps the achievements that the server
/// last said the player reached.
/// </summary>
public class AchievementsManager
{
    private static AchievementsManager instance;

    public static AchievementsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AchievementsManager();
            }
            return instance;
        }
    }

    public readonly Dictionary<string, int> EventCounts = new Dictionary<string, int>();
    public List<int> LatestAchievements { get; private set; }

    private AchievementsManager()
    {
        LatestAchievements = new List<int>();
    }

    /// <summary>T names the kind of event, e.g. hole_complete; args are its values.</summary>
    public void AchievementEvent<T>(Dictionary<string, object> args)
    {
        string kind = typeof(T).Name;
        int count;
        EventCounts.TryGetValue(kind, out count);
        EventCounts[kind] = count + 1;
        Debug.Log("Achievement event " + kind + " #" + (count + 1) + ": " + string.Join(", ", args.Select(a => a.Key + "=" + a.Value)));
    }

    public void LoadFromServerLatestAchievements(List<int> achievementIds)
    {
        LatestAchievements = new List<int>(achievementIds);
    }
}

/// <summary>Achievement event: the player completed a hole (args: shotsCount).</summary>
public class hole_complete
{
}

namespace GolfNotification
{
    /// <summary>Achievement event: the player took a lucky shot (args: isGold).</summary>
    public class lucky_shot
    {
    }
}

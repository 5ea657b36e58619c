using golf;
using UnityEngine;

/// <summary>
/// Keeps the latest leaderboard that the server sent.
/// </summary>
public class LeaderboardsManager
{
    public leaderboard CurrentLeaderboard { get; private set; }

    public void OnLeaderboardDataReceived(leaderboard data)
    {
        CurrentLeaderboard = data;
        Debug.Log("Leaderboard received");
    }
}

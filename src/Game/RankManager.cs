using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Ranks the players of the match: more points first, then more holes done, then the one nearer
/// to the goal.
/// </summary>
public class RankManager
{
    public void UpdateUsersRank()
    {
        List<GolfPlayer> players = new List<GolfPlayer>(GameManager.Instance.GetPlayers());
        players.Add(GameManager.Instance.ThePlayer);

        List<GolfPlayer> ranked = players.OrderByDescending(p => p.TotalScore)
            .ThenByDescending(p => p.HoleCounter)
            .ThenBy(p => p.DistanceFromGoal)
            .ToList();

        for (int i = 0; i < ranked.Count; i++)
        {
            if (ranked[i].CurrentRank != i + 1)
            {
                ranked[i].SetRank(i + 1);
            }
        }
    }
}

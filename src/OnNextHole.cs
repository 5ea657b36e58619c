/*
 * Handles the server's next-hole message for one player. In standard mode it first refreshes every
 * ranked player's score and position. If the message concerns the local player, it advances the
 * game to the next hole and resets the sudden-death timer; in standard play it also advances the
 * hole counter of the local player and every other player. A bot in rush mode is reactivated at
 * its spawn point, and remote humans get only the ranking update.
 */
using System.Collections.Generic;
using golf;
using UnityEngine;

public class OnNextHole : BaseCallbackHandler
{
    public OnNextHole()
    {
        RegisterEvent(req.type_enum.NEXT_HOLE, Receive);
    }

    public static void Send()
    {
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        next_hole next_holeData = e.response.next_hole_data;
        uint playerMatchId = next_holeData.match_id;
        GolfPlayer player = GameManager.Instance.GetPlayerById(playerMatchId);
        // An unknown player id stops processing before any ranking update.
        if (player == null)
        {
            Debug.LogWarning("player not found OnNextHole::Receive playerID = " + playerMatchId);
            return;
        }
        if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.standard)
        {
            for (int i = 0; i < next_holeData.rank.Count; i++)
            {
                GolfPlayer gp = GameManager.Instance.GetPlayerById(next_holeData.rank[i].match_id);
                // Ranked ids that are not found locally are skipped.
                if(gp != null)
                {
                    gp.SetTotalScore(next_holeData.rank[i].points);
                    gp.SetRank(next_holeData.rank[i].position);
                }
            }
            GameManager.Instance.PlayerScored();
        }
        if(player.IsPlayer())
        {
            GameManager.Instance.GoToNextHole();
            GameManager.Instance.ResetSuddenDeathTimer();

            if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard)
            {
                player.UpdateHoleCounter();
            
                List<GolfPlayer> playerList = GameManager.Instance.GetPlayers();

                for (int i = 0; i < playerList.Count; i++)
                {
                    playerList[i].UpdateHoleCounter();
                }
            }
        }
        else if(player.IsBot())
        {
            if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.rush)
            {
                player.gameObject.SetActive(true);
                player.MoveToSpawnPoint();
            }

            if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard)
            {
                player.UpdateHoleCounter();
            }
        }
    }
}

/*
 * Reports a completed hole to the server and applies the server's hole-completed broadcast to the
 * matching player. Send notifies the camera only when the id belongs to the local player, then
 * sends the id and hole over TCP. Receive looks up the player's points and position in the rank
 * list and may start the sudden-death timer. It then updates hole counters, reach state, score and
 * rank depending on the mode (rush or standard) and on whether the player is local, a bot or a
 * remote human.
 */
using System.Collections.Generic;
using UnityEngine;
using golf;

public class OnHoleCompleted : BaseCallbackHandler
{
    public OnHoleCompleted()
    {
        RegisterEvent(req.type_enum.HOLE_COMPLETED, Receive);
    }

    public static void Send(uint playerId, int iPoints, int holeId)
    {
        if(GameManager.Instance.ThePlayer.ID == playerId)
            CameraPlanesManager.Instance.OnHoleCompleted();
        
        Debug.Log("SendHoleCompleted " + playerId + " holeId = " + holeId);
        hole_completed request = new hole_completed();
            // The player id travels in the match_id field, and no points are sent.
            request.match_id = playerId;
            request.hole_id = (uint)holeId;
        
        req newReq = new req();
        newReq.type = req.type_enum.HOLE_COMPLETED;
        newReq.hole_completed_data = request;

        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        hole_completed hole_completedData = e.response.hole_completed_data;
        uint playerMatchId = hole_completedData.match_id;
        // If the player is missing from the rank list, zero points and position zero are applied.
        int playerScoreTotalPoint = 0;
        int playerPosition = 0;
        GolfPlayer player = GameManager.Instance.GetPlayerById(playerMatchId);
        for (int i = 0; i < hole_completedData.rank.Count; i++)
        {
            if (hole_completedData.rank[i].match_id == playerMatchId)
            {
                playerScoreTotalPoint = hole_completedData.rank[i].points;
                playerPosition = hole_completedData.rank[i].position;
                break;
            }
        }

        // Sudden death starts even when the player is not found locally.
        if (hole_completedData.start_sudden_death == true)
        {
            GameManager.Instance.StartSuddenDeathTimer();
        }

        // An unknown id updates nothing else.
        if (player != null)
        {
            if (player.IsPlayer())
            {
                SendHoleCompletedAchievementEvent();
            }

            if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.rush)
            {
                player.UpdateHoleCounter();
            }

            // For remote humans only: in standard mode the ball reaches the hole at once. In rush
            // mode, after the counter update above, the reach is applied only if the delay flag
            // was already set or the counters differ. For example, a remote player one hole ahead
            // of the local player is moved to the spawn point at once; otherwise the flag is set
            // for the next message.
            if (!player.IsPlayer() && !player.IsBot())
            {
                if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.standard)
                {
                    player.OnReachHole();
                }
                if (player.hasReachHoleDelayed || player.HoleCounter != GameManager.Instance.ThePlayer.HoleCounter)
                {
                    if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.rush)
                    {
                        player.OnReachHole();
                        player.MoveToSpawnPoint();
                    }
                }
                else
                {
                    player.hasReachHoleDelayed = true;
                }
            }

            // Total score is set in every mode; rank and the scoring notification happen only in
            // standard mode.
            player.SetTotalScore(playerScoreTotalPoint);
            if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.standard)
            {
                player.SetRank(playerPosition);
                GameManager.Instance.PlayerScored();
            }
        }
    }

    private void SendHoleCompletedAchievementEvent()
    {
        Dictionary<string, object> eventArgs = new Dictionary<string, object>();
        eventArgs.Add("shotsCount", GameManager.Instance.ThePlayer.ShotsCount);
        AchievementsManager.Instance.AchievementEvent<hole_complete>(eventArgs);
    }
}

/*
 * Tells the server over TCP when the game is paused or resumed, and only logs the same message
 * when the server sends it.
 */
using UnityEngine;
using golf;

public class OnMinimizeGame : BaseCallbackHandler
{
    public OnMinimizeGame()
    {
        RegisterEvent(req.type_enum.MINIMIZE_GAME, Receive);
    }

    public static void Send(bool pause)
    {
        minimize_game request = new minimize_game();
        request.pause = pause;
        // The match id is set only while the local player is playing; otherwise the field keeps
        // its default value.
        if (GameManager.Instance.ThePlayer.IsPlaying)
        {
            request.match_id = GameManager.Instance.ThePlayer.ID;
        }
        req newReq = new req();
        newReq.type = req.type_enum.MINIMIZE_GAME;
        newReq.minimize_game_data = request;

        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        minimize_game incomingMsg = e.response.minimize_game_data;
        Debug.LogWarning("Message minimize_game received - player: " + incomingMsg.match_id + " is in pause: " + incomingMsg.pause);
    }
}

/*
 * Sends a request to leave the game queue over TCP; a message of the same type from the server is
 * registered, but its handler does nothing.
 */
using golf;
using UnityEngine;

public class OnLeaveGameQueue : BaseCallbackHandler
{
    public OnLeaveGameQueue()
    {
        RegisterEvent(req.type_enum.LEAVE_GAME_QUEUE_REQUEST, Receive);
    }

    public static void Send()
    {
        req newReq = new req();
        newReq.type = req.type_enum.LEAVE_GAME_QUEUE_REQUEST;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
    }
}

/*
 * Sends the bodiless FIELD_READY request to the server over TCP through GolfNetworkManager.
 */
using golf;

public class OnFieldReady : BaseCallbackHandler
{
    public static void Send()
    {
        req newReq = new req();
        newReq.type = req.type_enum.FIELD_READY;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }
}

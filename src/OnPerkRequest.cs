/*
 * Asks the server over TCP to consume a perk by id; the reply is registered, but its handler does
 * nothing.
 */
using golf;
using UnityEngine;

public class OnPerkRequest : BaseCallbackHandler
{
    public OnPerkRequest()
    {
        RegisterEvent(req.type_enum.CONSUME_PERK_RESPONSE, Receive);
    }

    public static void Send(int perkId)
    {
        req newReq = new req();
        newReq.type = req.type_enum.CONSUME_PERK_REQUEST;
        consume_perk_request requestData = new consume_perk_request();
        // The int id is cast to uint in an unchecked context, so a negative id wraps to a large
        // value instead of failing.
        requestData.perk_id = (uint)perkId;
        newReq.consume_perk_request_data = requestData;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {

    }
}

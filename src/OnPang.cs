/*
 * Passes the server's TCP pang reply to the network manager's RTT update. The UDP variant reads a
 * 4-byte id that starts at offset 1, just after the type byte.
 */
using System;
using UnityEngine;
using GameState;
using golf;

public class OnPang: BaseCallbackHandler
{
    // Callback
    public OnPang()
    {
        RegisterEvent(req.type_enum.PANG_UDP_RESPONSE, Receive);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        GolfNetworkManager.Instance.UpdateRTT(e.response.pang_data);
    }

    public static void ReceiveUdp(byte[] byteArray)
    {
        int id = BitConverter.ToInt32(byteArray, 1);
    }
}

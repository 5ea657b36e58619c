/*
 * Sends a ping either as a TCP protobuf message carrying the ping id and the last raw RTT, or as a
 * short UDP packet; no replies are registered here.
 */
using System;
using System.Linq;
using golf;

public class OnPing : BaseCallbackHandler
{
    public OnPing()
    {
    }

    public static void Send(NetworkManager.ConnectionType type, int pingId_RTT, float lastRTT_Raw)
    {
        switch (type)
        {
            case NetworkManager.ConnectionType.Tcp:
                ping request = new ping();
                request.id = pingId_RTT;
                request.player_rtt = lastRTT_Raw;

                req newReq = new req();
                newReq.type = req.type_enum.PING;
                newReq.ping_data = request;
                // The last RTT is set both inside the ping and on the request envelope.
                newReq.rtt_data = lastRTT_Raw;

                GolfNetworkManager.Instance.SendRequest(type, newReq);
                break;
            case NetworkManager.ConnectionType.Udp:
                // The UDP form is one type byte followed by the 4-byte id from BitConverter, with
                // no RTT, so every packet is 1 + 4 = 5 bytes.
                byte networkMessageType = 11;
                byte[] bytesMessageType = new byte[] { networkMessageType };
                byte[] pingIdBytes = BitConverter.GetBytes(pingId_RTT);

                byte[] arrToSend = bytesMessageType.Concat(pingIdBytes).ToArray();
                GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Udp, arrToSend);
                break;

        }
    }
}

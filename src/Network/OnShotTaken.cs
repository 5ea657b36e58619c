/*
 * Sends the local player's shot over TCP and applies the shots of other players when the server
 * sends them. Positions and velocities cross the wire as the double-based vector3 and are
 * converted to and from Unity's float Vector3.
 */
using golf;
using UnityEngine;

public class OnShotTaken : BaseCallbackHandler
{
    public OnShotTaken()
    {
        RegisterEvent(req.type_enum.SHOT_TAKEN, Receive);
    }

    public static void Send(uint playerMatchId, Vector3 position, Vector3 velocity)
    {
        req newReq = new req();
        newReq.type = req.type_enum.SHOT_TAKEN;
        newReq.shot_taken_data = new shot_taken { match_id = playerMatchId, position = ToWire(position), velocity = ToWire(velocity) };
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        shot_taken shot = e.response.shot_taken_data;
        // As in OnMove, the local player's own shot is not applied again.
        if (shot.match_id == GolfNetworkManager.Instance.ClientID)
        {
            return;
        }
        // When no player comes back for the id, the shot is ignored.
        GolfPlayer player = GameManager.Instance.GetPlayerById(shot.match_id);
        if (player != null)
        {
            // Velocity is passed first and position second, the reverse of their order in the
            // message.
            player.OnShootFromNetwork(FromWire(shot.velocity), FromWire(shot.position));
        }
    }

    private static vector3 ToWire(Vector3 v)
    {
        return new vector3 { x = v.x, y = v.y, z = v.z };
    }

    private static Vector3 FromWire(vector3 v)
    {
        // The doubles are narrowed to float, so values sent as float come back unchanged.
        return new Vector3((float)v.x, (float)v.y, (float)v.z);
    }
}

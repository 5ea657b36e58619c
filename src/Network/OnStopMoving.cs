/*
 * Sends where a ball stopped, as a string position with a string player id, and on receipt moves
 * another player's ball straight there.
 */
using golf;
using UnityEngine;

public class OnStopMoving : BaseCallbackHandler
{
    public OnStopMoving()
    {
        RegisterEvent(req.type_enum.STOP_MOVING, Receive);
    }

    /// <summary>
    /// position must be in the "x_y_z" form that Receive splits, and playerId must parse as a uint
    /// on the receiving side.
    /// </summary>
    public static void Send(string playerId, string position)
    {
        req newReq = new req();
        newReq.type = req.type_enum.STOP_MOVING;
        newReq.stop_moving_data = new stop_moving { player_id = playerId, position = position };
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    // Another player's ball stopped: it is put where it stopped, given as "x_y_z" by GolfPlayer.StopMoving.
    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        stop_moving stop = e.response.stop_moving_data;
        // uint.Parse throws on a non-numeric id, and it does so before the local-player check.
        uint id = uint.Parse(stop.player_id);
        GolfPlayer player = GameManager.Instance.GetPlayerById(id);
        if (id != GolfNetworkManager.Instance.ClientID && player != null)
        {
            string[] xyz = stop.position.Split('_');
            // float.Parse reads with the current culture. A position with fewer than three parts
            // throws when the missing index is read.
            player.MoveInstantly(new Vector3(float.Parse(xyz[0]), float.Parse(xyz[1]), float.Parse(xyz[2])));
        }
    }
}

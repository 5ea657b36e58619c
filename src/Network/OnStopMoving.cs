using golf;

public class OnStopMoving : BaseCallbackHandler
{
    public static void Send(string playerId, string position)
    {
        req newReq = new req();
        newReq.type = req.type_enum.STOP_MOVING;
        newReq.stop_moving_data = new stop_moving { player_id = playerId, position = position };
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }
}

/*
 * Requests the leaderboard over TCP and hands the server's leaderboard data to the leaderboards
 * manager.
 */
using golf;
using UnityEngine;

public class OnLeaderboard : BaseCallbackHandler
{
    public OnLeaderboard()
    {
        RegisterEvent(req.type_enum.GET_LEADERBOARD_RESPONSE, Receive);
    }

    public static void Send()
    {
        req reqGetLeaderboard = new req();
        reqGetLeaderboard.type = req.type_enum.GET_LEADERBOARD_REQUEST;
        // The player's id travels in the request's user-info field.
        reqGetLeaderboard.user_info_request_data = PlayerData.Instance.Id;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, reqGetLeaderboard);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        leaderboard dataObj = e.response.get_leaderboard_response_data;
        Manager<LeaderboardsManager>.Instance.OnLeaderboardDataReceived(dataObj);
    }
}

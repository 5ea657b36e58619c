/*
 * Fetches the friends list over TCP and tracks in a static flag whether a reply is still pending.
 */
using System.Collections.Generic;
using System.Linq;
using golf;
using UnityEngine;

public class OnGetFriends : BaseCallbackHandler
{
    /// <summary>
    /// Set by Send and cleared by every reply, including replies that are ignored because the
    /// session is not Facebook.
    /// </summary>
    public static bool IsWaitingForResponse = false;

    public OnGetFriends()
    {
        RegisterEvent(req.type_enum.GET_FRIENDS_RESPONSE, Receive);
    }

    public static void Send()
    {
        IsWaitingForResponse = true;
        req newReq = new req();
        newReq.type = req.type_enum.GET_FRIENDS_REQUEST;
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        // Only a Facebook-realm session passes the list to the friends manager, asks for pending
        // app requests and logs the friend count.
        if (LoginManager.Instance.PlayerLoginData.realm == create_session.realm_enum.FACEBOOK)
        {
            List<friend_info> friends = e.response.get_friend_response_data;
            FriendsManager.Instance.OnFriendsListReceived(friends);
            GolfFacebook.Instance.AskForPendingApprequests();
            GolfAnalytics.Instance.OnFriendsListReceived(friends.Count);
        }

        IsWaitingForResponse = false;
    }
}

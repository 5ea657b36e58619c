/*
 * Requests user info by id over TCP and routes the reply by user id. Data for the logged-in player
 * updates PlayerData, marks user info as arrived and loads the latest achievements. Data for any
 * other user goes to the single stored callback. Because only one callback is held, a second
 * SendUserInfoRequest replaces the first before it is answered, and the callback stays set after
 * use. Unsuccessful results are dropped without calling anything.
 */
using System;
using golf;
using UnityEngine;

public class OnGetUserInfo : BaseCallbackHandler
{

    private static Action<user_data> receiveCallback = null;

    public OnGetUserInfo()
    {
        RegisterEvent(req.type_enum.GET_USER_INFO_RESPONSE, Receive);
    }

    public static void SendPlayerInfoRequest()
    {
        SendRequest(PlayerData.Instance.Id);
    }

    public static void SendUserInfoRequest(string userId, Action<user_data> callback)
    {
        OnGetUserInfo.receiveCallback = callback;
        SendRequest(userId);
    }

    private static void SendRequest(string userId)
    {
        var newReq = new req
        {
            type = req.type_enum.GET_USER_INFO_REQUEST,
            user_info_request_data = userId
        };
        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        user_info_result userInfoResult = e.response.user_info_response_data;
        if (userInfoResult.result == user_info_result.result_enum.SUCCESS)
        {
            // A reply is matched to its request only by the returned user id.
            if (userInfoResult.user_data.user_id.Equals(PlayerData.Instance.Id))
            {
                PlayerData.Instance.OnUserInfoResponse(userInfoResult.user_data);
                GameManager.Instance.UserInfoArrived = true;

                AchievementsManager.Instance.LoadFromServerLatestAchievements(userInfoResult.user_data.latest_achievements);
            }
            else
            {
                TriggerReceiveCallback(userInfoResult.user_data);
            }
        }
    }

    private void TriggerReceiveCallback(user_data userData)
    {
        if (receiveCallback != null)
        {
            receiveCallback(userData);
        }
    }
}

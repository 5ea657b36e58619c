using System;
using System.Collections.Generic;
using Services;
using UnityEngine;

/// <summary>
/// The game's side of Facebook: init, login, and the gift and gift-request app requests.
/// </summary>
public class GolfFacebook
{
    public const string GiftObjectId = "golf_gift";

    private static GolfFacebook instance;

    public static GolfFacebook Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GolfFacebook();
            }
            return instance;
        }
    }

    /// <summary>The app requests that friends sent while the player was away.</summary>
    public List<Facebook.AppRequest> PendingAppRequests = new List<Facebook.AppRequest>();

    public void InitFacebook()
    {
        Facebook.Init(() => Debug.Log("Facebook initialized"));
    }

    /// <summary>Gives the access token, or null when the login fails.</summary>
    public void Login(Action<string> callback)
    {
        Facebook.Login((userId, token) =>
        {
            Debug.Log("Facebook login: " + (token != null ? userId : "failed"));
            callback(token);
        });
    }

    public void SendGiftFriends(string title, string message, string objectId, List<string> friendsFacebookIds, Action<bool, string, List<string>> callback)
    {
        SendAppRequest(title, message, "send", objectId, friendsFacebookIds, callback);
    }

    public void SendRequestGiftFriends(string title, string message, string objectId, List<string> friendsFacebookIds, Action<bool, string, List<string>> callback)
    {
        SendAppRequest(title, message, "askfor", objectId, friendsFacebookIds, callback);
    }

    public void AskForPendingApprequests()
    {
        PendingAppRequests = Facebook.GetAppRequests();
        Debug.Log("Facebook pending app requests: " + PendingAppRequests.Count);
    }

    private void SendAppRequest(string title, string message, string actionType, string objectId, List<string> to, Action<bool, string, List<string>> callback)
    {
        Facebook.SendAppRequest(title, message, actionType, objectId, to, (requestId, reached, error) =>
        {
            if (error != null)
            {
                Debug.LogWarning("Facebook app request failed: " + error);
            }
            callback(error == null, requestId, reached);
        });
    }
}

using System.Collections.Generic;
using Services;
using UnityEngine;

/// <summary>
/// Sends the game's events to the analytics service; match events carry the current match id.
/// </summary>
public class GolfAnalytics : MonoBehaviour
{
    public static GolfAnalytics Instance;

    private uint matchId;

    void Awake()
    {
        Instance = this;
    }

    public void OnGameStartingReceived(uint newMatchId)
    {
        matchId = newMatchId;
        Send("game_starting", "match_id", matchId);
    }

    public void OnMatchShot()
    {
        Send("match_shot", "match_id", matchId);
    }

    public void OnHoleReached()
    {
        Send("hole_reached", "match_id", matchId);
    }

    public void OnFriendsListReceived(int friendsCount)
    {
        Send("friends_list_received", "count", friendsCount);
    }

    public void OnSendingGifts(int count)
    {
        Send("sending_gifts", "count", count);
    }

    public void OnRequestingGifts(int count)
    {
        Send("requesting_gifts", "count", count);
    }

    public void OnAcceptingRequests(int count)
    {
        Send("accepting_requests", "count", count);
    }

    public void OnAcceptingGift(bool isFreeGift, int amount)
    {
        Analytics.LogEvent("accepting_gift", new Dictionary<string, object> { { "free", isFreeGift }, { "amount", amount } });
    }

    private void Send(string eventName, string key, object value)
    {
        Analytics.LogEvent(eventName, new Dictionary<string, object> { { key, value } });
    }
}

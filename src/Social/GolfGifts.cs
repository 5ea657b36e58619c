using System;
using System.Collections.Generic;
using golf;
using Mit_ServicesUtils;

/// <summary>
/// The gifts and gift requests that friends sent, and the closing steps of the gift flow: the
/// time each friend was last gifted or asked, and the removal of the items that a flow consumed.
/// </summary>
public class GolfGifts
{
    private static GolfGifts instance;

    public static GolfGifts Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GolfGifts();
            }
            return instance;
        }
    }

    public readonly List<GiftData> Gifts = new List<GiftData>();
    public readonly List<GiftData> GiftRequests = new List<GiftData>();
    /// <summary>By friend's Facebook id: when the player last sent a gift to, or asked one of, that friend.</summary>
    public readonly Dictionary<string, DateTime> GiftSentTimes = new Dictionary<string, DateTime>();
    public readonly Dictionary<string, DateTime> GiftRequestSentTimes = new Dictionary<string, DateTime>();

    public void OnSessionStarted()
    {
        GiftFlow.DefineCustomAction(GiftFlow.ACTION_UPDATE_GIFTS_COOLDOWNS, UpdateGiftsCooldowns);
        GiftFlow.DefineCustomAction(GiftFlow.ACTION_EVALUATE_INCOMPLETE_ITEMS, EvaluateIncompleteItems);
        GiftFlow.Initialize();
    }

    public void OnNewGiftReceived(gift_action giftAction)
    {
        Gifts.Add(new GiftData(giftAction));
    }

    public void OnNewGiftRequestReceived(gift_action giftAction)
    {
        GiftRequests.Add(new GiftData(giftAction));
    }

    private void UpdateGiftsCooldowns(GenericParameters parameters)
    {
        SetTimes(GiftSentTimes, parameters, GiftFlow.PARAM_FB_GIFTS_SENT_FRIENDS);
        SetTimes(GiftRequestSentTimes, parameters, GiftFlow.PARAM_FB_GIFT_REQUESTS_SENT_FRIENDS);
    }

    private static void SetTimes(Dictionary<string, DateTime> times, GenericParameters parameters, string friendsKey)
    {
        foreach (string friend in (List<string>)parameters.TryGetParamterValue(friendsKey, new List<string>()))
        {
            times[friend] = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Keeps only the items that the flow left incomplete: the gifts it consumed go, and so do the
    /// requests of the friends it gifted.
    /// </summary>
    private void EvaluateIncompleteItems(GenericParameters parameters)
    {
        var consumedGifts = (List<GiftData>)parameters.TryGetParamterValue(GiftFlow.PARAM_GIFTS_TO_CONSUME, new List<GiftData>());
        var consumedRequests = (List<GiftData>)parameters.TryGetParamterValue(GiftFlow.PARAM_GIFT_REQUESTS_TO_CONSUME, new List<GiftData>());
        var giftedFriends = (List<string>)parameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFTS_SENT_FRIENDS, new List<string>());
        Gifts.RemoveAll(consumedGifts.Contains);
        GiftRequests.RemoveAll(request => consumedRequests.Contains(request) && giftedFriends.Contains(request.FacebookId));
    }
}

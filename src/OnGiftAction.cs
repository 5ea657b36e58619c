/*
 * Sends gift actions (send, request, consume, consume request) over TCP and fans the server's
 * replies out to registered listeners. Every outgoing action is wrapped in the same request
 * envelope by Send. Replies are mapped from the wire action type to the local GiftActionResponse
 * enum and delivered to each listener. Gift actions pushed by the server are handed to GolfGifts
 * instead. The listener list is static and is emptied on disconnect and on session start, so
 * listeners must register again after either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using golf;
using UnityEngine;

public class OnGiftAction : BaseCallbackHandler
{
    /// <summary>
    /// Static and shared by all instances; AddListener keeps each listener in it at most once.
    /// </summary>
    public static List<GiftActionResponseListener> actionListeners = new List<GiftActionResponseListener>();

    public enum GiftActionResponse
    {
        SendGift,
        SendGiftRequest,
        ConsumeGift,
        ConsumeGiftRequest
    }

    public interface GiftActionResponseListener
    {
        void OnGiftActionReceivedEvent(GiftActionResponse giftActionResponse);
    }
    
    public OnGiftAction()
    {
        RegisterEvent(req.type_enum.GIFT_ACTION_RESPONSE, OnGiftActionResponseReceived);
        RegisterEvent(req.type_enum.GIFT_ACTION_REQUEST, OnGiftActionRequestReceived);
    }

    #region listeners
    public static void AddListener(GiftActionResponseListener listener)
    {
        // Duplicates are skipped, so adding a listener twice still gives one notification per
        // reply.
        if (!actionListeners.Contains(listener))
        {
            actionListeners.Add(listener);
        }
    }

    public static void RemoveListener(GiftActionResponseListener listener)
    {
        if (actionListeners.Contains(listener))
        {
            actionListeners.Remove(listener);
        }
    }

    /// <summary>
    /// A public overload with the same name as the private network handler; it takes the local enum
    /// and can be called directly to notify listeners.
    /// </summary>
    public static void OnGiftActionResponseReceived(GiftActionResponse giftActionResponse)
    {
        if (actionListeners == null) return;
        // Iterating over a copy lets a listener add or remove listeners during its callback
        // without breaking the enumeration.
        List<GiftActionResponseListener> copiedListeners = new List<GiftActionResponseListener>(actionListeners);
        foreach(var listener in copiedListeners)
        {
            // Null entries are skipped, not removed.
            if(listener != null)
            {
                listener.OnGiftActionReceivedEvent(giftActionResponse);
            }
        }
    }
    #endregion

    #region sending
    public static void SendGift(string recipientId, string fbGiftFullToken, string fbRequestId)
    {
        // Sending a gift passes the full token as the object id and a zero amount, and leaves the
        // recipient's display name empty.
        Send(new gift_action()
        {
            type = gift_action_type.SEND_GIFT,
            object_id = fbGiftFullToken,
            amount = 0,
            fb_request_id = fbRequestId,
            other_party = new gifting_exchange_party()
            {
                user_id = recipientId,
                display_name = String.Empty
            }
        });
    }

    public static void SendGiftRequest(string recipientId, string fbGiftFullToken)
    {
        // Same shape as SendGift, but without a request id.
        Send(new gift_action()
        {
            type = gift_action_type.SEND_GIFT_REQUEST,
            object_id = fbGiftFullToken,
            amount = 0,
            other_party = new gifting_exchange_party()
            {
                user_id = recipientId,
                display_name = String.Empty
            }
        });
    }

    public static void ConsumeGift(GiftData gift)
    {
        // Consuming uses the stored gift's own id and amount, and its sender's id and raw display
        // name.
        Send(new gift_action()
        {
            type = gift_action_type.CONSUME_GIFT,
            object_id = gift.Id,
            amount = gift.Amount,
            other_party = new gifting_exchange_party()
            {
                user_id = gift.CoreDetails.Id,
                display_name = gift.CoreDetails.DisplayNameRaw
            }
        });
    }

    public static void ConsumeGiftRequest(string giftId)
    {
        // Only the id is set; amount and other party keep their default values.
        Send(new gift_action()
        {
            type = gift_action_type.CONSUME_GIFT_REQUEST,
            object_id = giftId
        });
    }

    private static void Send(gift_action requestData)
    {
        req newReq = new req();
        newReq.type = req.type_enum.GIFT_ACTION_REQUEST;
        newReq.gift_action_request_data = requestData;

        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Tcp, newReq);
    }
    #endregion

    #region receiving
    private void OnGiftActionResponseReceived(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        gift_action_result result = e.response.gift_action_response_data;

        // Action types outside the four handled cases produce no notification.
        switch (result.type)
        {
            case gift_action_type.SEND_GIFT:
                OnGiftActionResponseReceived(GiftActionResponse.SendGift);
                break;
            case gift_action_type.SEND_GIFT_REQUEST:
                OnGiftActionResponseReceived(GiftActionResponse.SendGiftRequest);
                break;
            case gift_action_type.CONSUME_GIFT:
                OnGiftActionResponseReceived(GiftActionResponse.ConsumeGift);
                break;
            case gift_action_type.CONSUME_GIFT_REQUEST:
                OnGiftActionResponseReceived(GiftActionResponse.ConsumeGiftRequest);
                break;
        }
    }

    private void TriggerSafeEvent(EventHandler eventHandler)
    {
        if (eventHandler != null)
        {
            eventHandler(this, null);
        }
    }

    /// <summary>
    /// Gift actions sent by other players; only the send and send-request types are handled, and
    /// all others are ignored.
    /// </summary>
    private void OnGiftActionRequestReceived(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        gift_action giftAction = e.response.gift_action_request_data;
        switch (giftAction.type)
        {
            case gift_action_type.SEND_GIFT:
                GolfGifts.Instance.OnNewGiftReceived(giftAction);
                break;
            case gift_action_type.SEND_GIFT_REQUEST:
                GolfGifts.Instance.OnNewGiftRequestReceived(giftAction);
                break;
        }

    }
    #endregion

    public static void OnDisconnectReceived()
    {
        if (actionListeners == null) return;
        actionListeners.Clear();
    }

    public static void OnSessionStarted()
    {
        if (actionListeners == null) return;
        actionListeners.Clear();
    }
}

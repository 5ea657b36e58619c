/*
 * Tells the server about each friend the Facebook request step reached, one message per friend,
 * using the request id and friend list that step stored.
 */
using System.Collections.Generic;

using Mit_ServicesUtils;


public class ServerSendGiftRequestsAction : SendMessagesToServerAction {
	string facebookRequestId;
	List<string> confirmedFriendsFacebookIds;

	protected override OnGiftAction.GiftActionResponse GiftActionResponseToListenTo {
		get { return OnGiftAction.GiftActionResponse.SendGiftRequest; }
	}
	protected override void OnActionStart () {
		// Missing keys fall back to an empty id and an empty list, so no messages are sent.
		facebookRequestId = actionParameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFT_REQUESTS_SENT_REQUEST_ID, string.Empty) as string;
		confirmedFriendsFacebookIds = actionParameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFT_REQUESTS_SENT_FRIENDS, new List<string>()) as List<string>;
		GolfAnalytics.Instance.OnRequestingGifts(GetNumMessagesToSend());
	}
	protected override int GetNumMessagesToSend () {
		return confirmedFriendsFacebookIds == null ? 0 : confirmedFriendsFacebookIds.Count;
	}
	protected override void SendMessageToServer(int currentIndex) {
		string currentFriend = confirmedFriendsFacebookIds[currentIndex];
		// Each message gets a per-friend id: request id "123" and friend "456" give "123_456".
		var fullRequestId = facebookRequestId + "_" + currentFriend;
		OnGiftAction.SendGiftRequest(currentFriend, fullRequestId);
	}

}

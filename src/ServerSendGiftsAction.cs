/*
 * Tells the server about each friend the Facebook gift step reached, sending one message per
 * friend with the stored request id.
 */
using System.Collections.Generic;

using Mit_ServicesUtils;


public class ServerSendGiftsAction : SendMessagesToServerAction {
	string facebookRequestId;
	List<string> confirmedFriendsFacebookIds;

	protected override OnGiftAction.GiftActionResponse GiftActionResponseToListenTo {
		get { return OnGiftAction.GiftActionResponse.SendGift; }
	}
	protected override void OnActionStart () {
		facebookRequestId = actionParameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFTS_SENT_REQUEST_ID, string.Empty) as string;
		confirmedFriendsFacebookIds = actionParameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFTS_SENT_FRIENDS, new List<string>()) as List<string>;
		// Reports the friend count before any message is sent.
		GolfAnalytics.Instance.OnSendingGifts(GetNumMessagesToSend());
	}
	protected override int GetNumMessagesToSend () {
		return confirmedFriendsFacebookIds == null ? 0 : confirmedFriendsFacebookIds.Count;
	}
	protected override void SendMessageToServer(int currentIndex) {
		string currentFriend = confirmedFriendsFacebookIds[currentIndex];
		// The per-friend id joins request id and friend with an underscore, so "123" and "456"
		// give "123_456", and the bare request id is sent as well.
		var fullRequestId = facebookRequestId + "_" + currentFriend;
		OnGiftAction.SendGift(currentFriend, fullRequestId, facebookRequestId);
	}
}

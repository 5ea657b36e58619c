/*
 * Consumes on the server only the gift requests whose Facebook id is among the friends the earlier
 * send step actually gifted, sending one message per match.
 */
using System;
using System.Collections.Generic;
using Mit_ServicesUtils;


public class ServerConsumeGiftRequestsAction : SendMessagesToServerAction {
	List<string> giftIdsToConsume = new List<string>();
	protected override OnGiftAction.GiftActionResponse GiftActionResponseToListenTo {
		get { return OnGiftAction.GiftActionResponse.ConsumeGiftRequest; }
	}
	protected override void OnActionStart () {
		var giftRequestsToConsume = actionParameters.TryGetParamterValue(GiftFlow.PARAM_GIFT_REQUESTS_TO_CONSUME, new List<GiftData>()) as List<GiftData>;
		var sentGiftsFriends = actionParameters.TryGetParamterValue(GiftFlow.PARAM_FB_GIFTS_SENT_FRIENDS, new List<string>()) as List<string>;
		var giftsCount = sentGiftsFriends.Count;
		// Rebuilt on every run so ids from a previous run are not consumed again. For example,
		// gifted friends A and B with requests holding ids B and C give one id, the request for B.
		giftIdsToConsume = new List<string>();
		for(int i = 0; i < giftsCount; i++) {
			var friendFacebookId = sentGiftsFriends[i];
			var giftData = GetGiftWithMatchingFacebookId(giftRequestsToConsume, friendFacebookId);
			if(giftData != null) {
				giftIdsToConsume.Add(giftData.Id);
			}
		}
		GolfAnalytics.Instance.OnAcceptingRequests(GetNumMessagesToSend());
	}
	GiftData GetGiftWithMatchingFacebookId(List<GiftData> giftsList, string facebookId) {
		// Returns the first request with this Facebook id; requests that are null or have no
		// Facebook id are skipped.
		for(int i = 0, n = giftsList.Count; i < n; i++) {
			var gift = giftsList[i];
			if(gift == null || string.IsNullOrEmpty(gift.FacebookId)) {
				continue;
			}
			if(gift.FacebookId.Equals(facebookId)) {
				return gift;
			}
		}
		return null;
	}
	protected override int GetNumMessagesToSend () {
		return giftIdsToConsume == null ? 0 : giftIdsToConsume.Count;
	}
	protected override void SendMessageToServer(int currentIndex) {
		OnGiftAction.ConsumeGiftRequest(giftIdsToConsume[currentIndex]);
	}

}

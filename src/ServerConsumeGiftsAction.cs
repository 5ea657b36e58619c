/*
 * Consumes every gift in the gifts-to-consume list on the server, with one message and one
 * analytics event per gift.
 */
using System.Collections.Generic;
using Mit_ServicesUtils;


public class ServerConsumeGiftsAction : SendMessagesToServerAction {
	List<GiftData> giftsList;
	protected override OnGiftAction.GiftActionResponse GiftActionResponseToListenTo {
		get { return OnGiftAction.GiftActionResponse.ConsumeGift; }
	}
	protected override void OnActionStart () {
		// If the key is absent the default list is not a List<GiftData>, so the cast gives null
		// and no messages are sent.
		giftsList = actionParameters.TryGetParamterValue(GiftFlow.PARAM_GIFTS_TO_CONSUME, new List<string>()) as List<GiftData>;
	}
	protected override int GetNumMessagesToSend () {
		return giftsList == null ? 0 : giftsList.Count;
	}
	protected override void SendMessageToServer(int currentIndex) {
		var giftData = giftsList[currentIndex];
		GolfAnalytics.Instance.OnAcceptingGift(giftData.IsFreeGift, giftData.Amount);
		OnGiftAction.ConsumeGift(giftData);
	}

}

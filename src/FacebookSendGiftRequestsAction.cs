/*
 * Asks the social network to send gift requests to the recipients listed in the parameters. It
 * then stores the returned request id and the friends it reached, for ServerSendGiftRequestsAction
 * to read.
 */
using System.Collections.Generic;
using Mit_ServicesUtils;


public class FacebookSendGiftRequestsAction : ChainedAction {

	protected override void RunAction (GenericParameters parameters, System.Action<GenericParameters> callback) {
		var REQUEST_TITLE = LocalizationManager.Instance.GetLocaleString("gifting_fb_title");
		var REQUEST_MESSAGE = LocalizationManager.Instance.GetLocaleString("gifting_fb_request_message");
		var recipientFriendsFacebookIds = parameters.TryGetParamterValue(GiftFlow.PARAM_RECIPIENT_FACEBOOK_IDS_LIST, new List<string>()) as List<string>;
		// With no recipients the step reports success at once and makes no social network call.
		if(recipientFriendsFacebookIds.Count == 0) {
			parameters.AddParameter("success", true);
			SafeCall(callback, parameters);
			return;
		}

		// The timeout stays off for the whole social network call, and the callback turns it back
		// on whatever the outcome.
		OnTimeOutState.DisableConnectionTimeout();
		GolfFacebook.Instance.SendRequestGiftFriends(REQUEST_TITLE,
													 REQUEST_MESSAGE,
													 GolfFacebook.GiftObjectId,
													 recipientFriendsFacebookIds,
													 (bool success,
													  string requestId,
													  List<string> giftedFriends)=>{
			OnTimeOutState.EnableConnectionTimeout();
			if(success) {
				parameters.AddParameter("fb_gift_requests_sent_request_id", requestId);
				parameters.AddParameter("fb_gift_requests_sent_friends", giftedFriends);
			} else {
				parameters.AddParameter("success", false);
				RequestAbort();
			}
			SafeCall(callback, parameters);
		});
	}
}

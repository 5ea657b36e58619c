/*
 * Sends gifts to the listed recipients through the social network and stores the request id and
 * the friends actually gifted, for ServerSendGiftsAction and ServerConsumeGiftRequestsAction to
 * read.
 */
using System.Collections.Generic;
using Mit_ServicesUtils;


public class FacebookSendGiftsAction : ChainedAction {

	protected override void RunAction (GenericParameters parameters, System.Action<GenericParameters> callback) {
		var REQUEST_TITLE = LocalizationManager.Instance.GetLocaleString("gifting_fb_title");
		var REQUEST_MESSAGE = LocalizationManager.Instance.GetLocaleString("gifting_fb_send_message");
		var recipientFriendsFacebookIds = parameters.TryGetParamterValue(GiftFlow.PARAM_RECIPIENT_FACEBOOK_IDS_LIST, new List<string>()) as List<string>;
		// An empty recipient list, such as AcceptAll with no users to gift, skips the call and
		// reports success.
		if(recipientFriendsFacebookIds.Count == 0) {
			parameters.AddParameter("success", true);
			SafeCall(callback, parameters);
			return;
		}
		OnTimeOutState.DisableConnectionTimeout();
		GolfFacebook.Instance.SendGiftFriends(REQUEST_TITLE,
											  REQUEST_MESSAGE,
											  GolfFacebook.GiftObjectId,
											  recipientFriendsFacebookIds,
											  (bool success,
											   string requestId,
											   List<string> giftedFriends)=>{
			OnTimeOutState.EnableConnectionTimeout();
			if(success) {
				parameters.AddParameter("fb_gifts_sent_request_id", requestId);
				parameters.AddParameter("fb_gifts_sent_friends", giftedFriends);
			} else {
				// Success is written here only on failure; on success it is left for the later
				// server steps to set.
				parameters.AddParameter("success", false);
				RequestAbort();
			}
			SafeCall(callback, parameters);
		});
	}

}

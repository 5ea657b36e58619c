/*
 * Builds fixed chains of gifting steps once and exposes entry points that fill a shared parameter
 * bag and run the matching chain. Each public method turns user ids into Facebook ids through
 * FriendsManager, adds the gifts or requests to consume, and starts its executor. The chain's
 * steps then read and write the same bag in order. The final bag's success flag becomes the bool
 * given to the caller. Custom steps for cooldowns and item checks are looked up by name when
 * Initialize builds the chains, so DefineCustomAction must be called first.
 */
using System;
using System.Collections.Generic;
using Mit_ServicesUtils;


public static class GiftFlow {
	/// <summary>
	/// Names under which callers register the two closing steps of most chains with
	/// DefineCustomAction.
	/// </summary>
	public const string ACTION_UPDATE_GIFTS_COOLDOWNS = "update_gifts_cooldowns";
	public const string ACTION_EVALUATE_INCOMPLETE_ITEMS = "evaluate_incomplete_items";

	//Common Parameters
	public const string PARAM_SUCCESS = "success";
	/// <summary>
	/// Inputs set by the public methods before a chain starts.
	/// </summary>
	public const string PARAM_GIFTS_TO_CONSUME = "gifts_to_consume";
	public const string PARAM_GIFT_REQUESTS_TO_CONSUME = "gift_requests_to_consume";
	public const string PARAM_RECIPIENT_FACEBOOK_IDS_LIST = "recipient_facebook_ids_list";

	//Read only Parameters
	public const string PARAM_FB_GIFTS_SENT_REQUEST_ID = "fb_gifts_sent_request_id";
	/// <summary>
	/// Written by the Facebook steps and only read by the server steps that follow them.
	/// </summary>
	public const string PARAM_FB_GIFTS_SENT_FRIENDS = "fb_gifts_sent_friends";
	public const string PARAM_FB_GIFT_REQUESTS_SENT_REQUEST_ID = "fb_gift_requests_sent_request_id";
	public const string PARAM_FB_GIFT_REQUESTS_SENT_FRIENDS = "fb_gift_requests_sent_friends";

	/// <summary>
	/// Built by Initialize; until then they are null and SafeExecute skips them.
	/// </summary>
	static ChainedActionExecutor acceptGiftsExecutor;
	static ChainedActionExecutor acceptGiftsAndReturnExecutor;
	static ChainedActionExecutor acceptGiftRequestsExecutor;
	static ChainedActionExecutor sendGiftsExecutor;
	static ChainedActionExecutor requestGiftsExecutor;
	static ChainedActionExecutor acceptAllExecutor;
	/// <summary>
	/// Maps custom step names to the actions registered by the game; read only while Initialize
	/// builds the chains.
	/// </summary>
	static Dictionary<string, Action<GenericParameters>> customActionsByName = new Dictionary<string, Action<GenericParameters>>();
	static Action<GenericParameters> mu;



	//>>========================================================================================================================
	//ACTIONS
	//------------------------------------------------------------------------------------------------------------------------

	public static void DefineCustomAction(string name, Action<GenericParameters> action) {
		// Registering a name again replaces the earlier action, but chains already built keep the
		// one they captured.
		if(customActionsByName.ContainsKey(name)) {
			customActionsByName[name] = action;
		} else {
			customActionsByName.Add(name, action);
		}
	}
	static Action<GenericParameters> GetCustomAction(string name) {
		if(customActionsByName.ContainsKey(name)) {
			return customActionsByName[name];
		}
		// Unknown names yield an empty action, so a chain built before registration still holds
		// that step but it does nothing.
		return (parameters)=>{};
	}
	/// <summary>
	/// Must run after the custom actions are defined, since each Create method captures them once;
	/// calling it again rebuilds every chain with the current definitions.
	/// </summary>
	public static void Initialize() {
		acceptGiftsExecutor = CreateAcceptGiftsExecutor();
		acceptGiftsAndReturnExecutor = CreateAcceptGiftsAndReturnExecutor();
		acceptGiftRequestsExecutor = CreateAcceptGiftRequestsExecutor();
		sendGiftsExecutor = CreateSendGiftsExecutor();
		requestGiftsExecutor = CreateRequestGiftsExecutor();
		acceptAllExecutor = CreateAcceptAllExecutor();
	}
	static ChainedActionExecutor CreateAcceptGiftsExecutor() {
		var result = new ChainedActionExecutor();
		// Only consumes the gifts, with no social network or cooldown steps.
		result.Add(new ServerConsumeGiftsAction());
		return result;
	}
	static ChainedActionExecutor CreateAcceptGiftsAndReturnExecutor() {
		var result = new ChainedActionExecutor();
		// Order matters: the server send step reads the request id and friends that the Facebook
		// step stored in the parameters.
		result.Add(new FacebookSendGiftsAction());
		result.Add(new ServerSendGiftsAction());
		result.Add(new ServerConsumeGiftsAction());
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_UPDATE_GIFTS_COOLDOWNS)));
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_EVALUATE_INCOMPLETE_ITEMS)));
		return result;
	}
	static ChainedActionExecutor CreateAcceptGiftRequestsExecutor() {
		var result = new ChainedActionExecutor();
		result.Add(new FacebookSendGiftsAction());
		result.Add(new ServerSendGiftsAction());
		// Consumes only the requests whose Facebook id appears among the friends the Facebook step
		// actually gifted.
		result.Add(new ServerConsumeGiftRequestsAction());
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_UPDATE_GIFTS_COOLDOWNS)));
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_EVALUATE_INCOMPLETE_ITEMS)));
		return result;
	} 

	static ChainedActionExecutor CreateSendGiftsExecutor() {
		var result = new ChainedActionExecutor();
		result.Add(new FacebookSendGiftsAction());
		result.Add(new ServerSendGiftsAction());
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_UPDATE_GIFTS_COOLDOWNS)));
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_EVALUATE_INCOMPLETE_ITEMS)));
		return result;
	}
	static ChainedActionExecutor CreateRequestGiftsExecutor() {
		var result = new ChainedActionExecutor();
		// Uses the request variants of both the Facebook and server steps, which write and read
		// their own keys.
		result.Add(new FacebookSendGiftRequestsAction());
		result.Add(new ServerSendGiftRequestsAction());
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_UPDATE_GIFTS_COOLDOWNS)));
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_EVALUATE_INCOMPLETE_ITEMS)));
		return result;
	}
	static ChainedActionExecutor CreateAcceptAllExecutor() {
		var result = new ChainedActionExecutor();
		result.Add(new FacebookSendGiftsAction());
		result.Add(new ServerSendGiftsAction());
		// Requests are matched against the gifted friends, while gifts are consumed from
		// giftsToConsume regardless of who was gifted.
		result.Add(new ServerConsumeGiftRequestsAction());
		result.Add(new ServerConsumeGiftsAction());
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_UPDATE_GIFTS_COOLDOWNS)));
		result.Add(new CustomChainedAction(GetCustomAction(ACTION_EVALUATE_INCOMPLETE_ITEMS)));
		return result;
	}
	//========================================================================================================================
	//PUBLIC

	public static void AcceptGift(GiftData gift, Action<bool> callback) {
		var parameters = new GenericParameters();
		// A single gift goes in a one-item list, the shape ServerConsumeGiftsAction expects.
		parameters.AddParameter(PARAM_GIFTS_TO_CONSUME, new List<GiftData>{gift});
		SafeExecute(acceptGiftsExecutor, parameters, BooleanExecutorCallback(callback));
	}
	public static void AcceptGiftAndReturn(GiftData gift, Action<bool> callback) {
		// The friend whose id is gift.CoreDetails.Id becomes the one recipient of the returned
		// gift.
		var recipient = FriendsManager.Instance.UserFriends.GetFriendData(gift.CoreDetails.Id);
		var parameters = new GenericParameters();
		parameters.AddParameter(PARAM_GIFTS_TO_CONSUME, new List<GiftData>{gift});
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, new List<string>{recipient.StatusDetails.FacebookId});
		SafeExecute(acceptGiftsAndReturnExecutor, parameters, BooleanExecutorCallback(callback));
	}
	public static void AcceptGiftRequest(GiftData gift, Action<bool> callback) {
		var recipient = FriendsManager.Instance.UserFriends.GetFriendData(gift.CoreDetails.Id);
		var parameters = new GenericParameters();
		// The request goes under the requests key, so ServerConsumeGiftRequestsAction consumes it
		// only if the Facebook step gifted this recipient.
		parameters.AddParameter(PARAM_GIFT_REQUESTS_TO_CONSUME, new List<GiftData>{gift});
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, new List<string>{recipient.StatusDetails.FacebookId});
		SafeExecute(acceptGiftRequestsExecutor, parameters, BooleanExecutorCallback(callback));
	}
	public static void SendGift(string recipientUserId, Action<bool> callback) {
		var recipient = FriendsManager.Instance.UserFriends.GetFriendData(recipientUserId);
		var parameters = new GenericParameters();
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, new List<string>{recipient.StatusDetails.FacebookId});
		SafeExecute(sendGiftsExecutor, parameters, BooleanExecutorCallback(callback));	
	}
	public static void SendGifts(List<string> recipientsUserIds, Action<bool> callback) {
		var recipientsFacebookIds = new List<string>();
		// Each user id is mapped to a Facebook id in order; an empty list makes the Facebook step
		// report success without a call.
		for(int i = 0, n = recipientsUserIds.Count; i < n; i++) {
			var recipient = FriendsManager.Instance.UserFriends.GetFriendData(recipientsUserIds[i]);
			recipientsFacebookIds.Add(recipient.StatusDetails.FacebookId);
		}
		var parameters = new GenericParameters();
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, recipientsFacebookIds);
		SafeExecute(sendGiftsExecutor, parameters, BooleanExecutorCallback(callback));	
	}
	public static void RequestGifts(List<string> recipientsUserIds, Action<bool> callback) {
		var recipientsFacebookIds = new List<string>();
		for(int i = 0, n = recipientsUserIds.Count; i < n; i++) {
			var recipient = FriendsManager.Instance.UserFriends.GetFriendData(recipientsUserIds[i]);
			recipientsFacebookIds.Add(recipient.StatusDetails.FacebookId);
		}
		var parameters = new GenericParameters();
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, recipientsFacebookIds);
		SafeExecute(requestGiftsExecutor, parameters, BooleanExecutorCallback(callback));
	}
	public static void AcceptAll(AcceptAllData acceptAllData, Action<bool> callback) {
		var recipientsFacebookIds = new List<string>();
		// Only userIdsToSendGiftsTo becomes recipients; the two consume lists are passed through
		// as given.
		for(int i = 0, n = acceptAllData.userIdsToSendGiftsTo.Count; i < n; i++) {
			var recipient = FriendsManager.Instance.UserFriends.GetFriendData(acceptAllData.userIdsToSendGiftsTo[i]);
			recipientsFacebookIds.Add(recipient.StatusDetails.FacebookId);
		}
		var parameters = new GenericParameters();
		parameters.AddParameter(PARAM_GIFTS_TO_CONSUME, acceptAllData.giftsToConsume);
		parameters.AddParameter(PARAM_GIFT_REQUESTS_TO_CONSUME, acceptAllData.giftRequestsToConsume);
		parameters.AddParameter(PARAM_RECIPIENT_FACEBOOK_IDS_LIST, recipientsFacebookIds);
		SafeExecute(acceptAllExecutor, parameters, BooleanExecutorCallback(callback));
	}
	static Action<GenericParameters> BooleanExecutorCallback(Action<bool> callback) {
		Action<GenericParameters> execCallback = (callbackParameters)=>{
			// A chain that never writes success yields false here, so the caller sees failure
			// unless some step set it true.
			var success = (bool)callbackParameters.TryGetParamterValue(PARAM_SUCCESS, false);
			if(callback != null) {
				callback(success);
			}
		};
		return execCallback;
	}
	static void SafeExecute(ChainedActionExecutor executor, GenericParameters parameters, Action<GenericParameters> callback) {
		// Before Initialize the executor is null, so nothing runs and the callback is never
		// called.
		if(executor != null) {
			executor.Execute(parameters, callback);
		}
	}
	//========================================================================================================================
	//NESTED CLASSES
	//------------------------------------------------------------------------------------------------------------------------
	public class AcceptAllData {
		/// <summary>
		/// Gifts to consume, requests to match against gifted friends, and user ids to gift, as
		/// AcceptAll reads them.
		/// </summary>
		public List<GiftData> giftsToConsume;
		public List<GiftData> giftRequestsToConsume;
		public List<string> userIdsToSendGiftsTo;
	}
}

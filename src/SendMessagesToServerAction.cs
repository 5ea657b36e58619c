/*
 * Base for chain steps that send one server message per item and finish once the same number of
 * responses of the subclass's type have arrived. RunAction registers as a gift listener, lets the
 * subclass read the shared parameters, sends each message by index, then counts responses down to
 * zero.
 */
using System;
using Mit_ServicesUtils;


public abstract class SendMessagesToServerAction : ChainedAction, OnGiftAction.GiftActionResponseListener {
	protected GenericParameters actionParameters;
	Action<GenericParameters> actionCallback;
	int numMessagesToSend;

	protected abstract OnGiftAction.GiftActionResponse GiftActionResponseToListenTo { get; }
	protected abstract void OnActionStart();
	protected abstract int GetNumMessagesToSend();
	protected abstract void SendMessageToServer(int currentIndex);

	protected override void RunAction (GenericParameters parameters, Action<GenericParameters> callback) {
		// Registered first so responses arriving during the loop are counted.
		OnGiftAction.AddListener(this);

		actionParameters = parameters;
		actionCallback = callback;

		OnActionStart();
		numMessagesToSend = GetNumMessagesToSend();
		if(numMessagesToSend > 0) {
			for(int i = 0 ; i < numMessagesToSend; i++) {
				SendMessageToServer(i);
			}
		} else {
			OnAllEventsReceived(true);
		}
	}
	void OnAllEventsReceived(bool success) {
		OnGiftAction.RemoveListener(this);
		// An earlier failure is kept: success stays false if any previous step set it false, and a
		// missing value counts as true.
		var parametersSuccess = (bool)actionParameters.TryGetParamterValue(GiftFlow.PARAM_SUCCESS, true);
		actionParameters.AddParameter(GiftFlow.PARAM_SUCCESS, success && parametersSuccess);
		SafeCall(actionCallback, actionParameters);

		numMessagesToSend = 0;
		actionParameters = null;
		actionCallback = null;
	}
	void OnGiftAction.GiftActionResponseListener.OnGiftActionReceivedEvent (OnGiftAction.GiftActionResponse giftActionResponse) {
		if(GiftActionResponseToListenTo != giftActionResponse) {
			return;
		}

		numMessagesToSend--;
		if(numMessagesToSend <= 0) {
			OnAllEventsReceived(true);
		}
	}
}

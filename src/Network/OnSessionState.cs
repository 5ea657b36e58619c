/*
 * Handles the server's SESSION_STATE message. It stores the user id and marks the session as
 * arrived. It passes the configuration and lucky-shot data to their managers, starts the gift
 * handlers, and then requests player info.
 */
using golf;

public class OnSessionState : BaseCallbackHandler
{
    public OnSessionState()
    {
        RegisterEvent(req.type_enum.SESSION_STATE, Receive);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        session_state state = e.response.session_state_data;
        PlayerData.Instance.Id = state.user_id;
        GameManager.Instance.SessionStateArrived = true;
        ConfigurationManager.Instance.OnSessionStateReceived(state.latest_configuration);
        LuckyShotManager.Instance.OnSessionStateReceived(state.lucky_shot);
        OnGiftAction.OnSessionStarted();
        GolfGifts.Instance.OnSessionStarted();
        OnGetUserInfo.SendPlayerInfoRequest();
    }
}

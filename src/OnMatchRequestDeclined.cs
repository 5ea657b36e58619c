/*
 * When the server reports a declined match request, leaves the match, hides the matchmaking view
 * and every page, and shows the main screen.
 */
using UnityEngine;
using golf;

public class OnMatchRequestDeclined : BaseCallbackHandler
{
    public OnMatchRequestDeclined()
    {
        RegisterEvent(req.type_enum.MATCH_REQUEST_DECLINED, Receive);
    }

    private void Receive(object sender, NetworkEventHandler.OnMessageReceivedEventArgs e)
    {
        GameManager.Instance.LeaveMatch();
        UIManager.Instance.Hide<UIMatchmaking>();
        UIManager.Instance.HideAll<UIPage>();
        UIManager.Instance.Show<UIMain>();
    }
}

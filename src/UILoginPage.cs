/*
 * Sets up the login screen each time it is shown: it caches and shows the shared background with
 * its animation skipped, fills the labels from localization and hides the header and footer. While
 * a network popup is active and the player is not banned, it also hides the invite text and both
 * login buttons. The button handlers pass to LoginManager only while inputEnabled is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoginPage : UIPage
{
    public Text tfLoginInvite;
    public Text tfLoginFacebookLabel;
    public Text tfPlayAsGuestLabel;
    public Text tfPracticeOfflineLabel;

    public Button LoginFacebookButton;
    public Button PlayAsGuestButton;
    public Button PracticeOfflineButton;

    private UIManager uiManager;

    private UISharedBackground backGround;

    /// <summary>
    /// Reset to true on every show, and each button handler returns early when it is false.
    /// </summary>
    private bool inputEnabled = true;

    protected override void InvokeShowStart()
    {
        base.InvokeShowStart();

        uiManager = UIManager.Instance;

        UINetworkPopup uiReconnect = uiManager.Get<UINetworkPopup>();

        // Looked up only once and then reused on later shows.
        if (backGround == null)
            backGround = UIManager.Instance.Get<UISharedBackground>();

        backGround.SkipAnimation = true;
        UIManager.Instance.Show<UISharedBackground>();

        inputEnabled = true;

        // True only when the popup exists, is active itself and the banned flag is off. In that
        // case the login choices below are hidden so that only the popup's flow is offered.
        bool rejoinIsActive = uiReconnect != null && uiReconnect.gameObject.activeSelf && !UINetworkPopup.banned;

        tfLoginInvite.text = LocalizationManager.Instance.GetLocaleString("login_title");

        tfLoginFacebookLabel.text = LocalizationManager.Instance.GetLocaleString("login_facebook");
        tfPlayAsGuestLabel.text = LocalizationManager.Instance.GetLocaleString("login_play_as_guest");

        tfLoginInvite.gameObject.SetActive(false == rejoinIsActive);
        LoginFacebookButton.gameObject.SetActive(false == rejoinIsActive);
        PlayAsGuestButton.gameObject.SetActive(false == rejoinIsActive);
        // Hidden in every case, whatever rejoinIsActive is.
        PracticeOfflineButton.gameObject.SetActive(false);

        uiManager.Hide<UIHeader>();
        uiManager.Hide<UIFooter>();
    }

    public override void PlayHideSound()
    {
    }

    public void OnBtFacebookLoginRelease()
    {
        if (!inputEnabled)
            return;

        LoginManager.Instance.LoginWithFacebook();
    }

    public void OnBtGuestLoginRelease()
    {
        if (!inputEnabled)
            return;

        LoginManager.Instance.LoginAsGuest();
    }

    public void OnBtOfflineRelease()
    {
        if (!inputEnabled)
            return;
    }
}

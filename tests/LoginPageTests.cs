/*
 * Opens the game, waits for the login page, checks its texts and that the offline button and
 * header are hidden. It then shows the network popup and re-shows the login page to see its invite
 * and buttons hidden. With UINetworkPopup.banned set, re-showing it brings the guest button back.
 */
using UnityEngine;
using Xunit;

public class LoginPageTests
{
    [Fact]
    public void TheLoginPageHidesItsButtonsWhileTheReconnectPopupIsUp()
    {
        using (TestGame game = new TestGame())
        {
            Assert.True(game.RunUntil(() => GameObject.Find("PlayAsGuestButton") != null));
            UILoginPage page = UIManager.Instance.Get<UILoginPage>();
            Assert.Equal("Play golf with friends", page.tfLoginInvite.text);
            Assert.Equal("Play as guest", page.tfPlayAsGuestLabel.text);
            Assert.False(page.PracticeOfflineButton.gameObject.activeSelf);
            Assert.False(UIManager.Instance.Get<UIHeader>().gameObject.activeSelf);

            UIManager.Instance.Show<UINetworkPopup>();
            UIManager.Instance.Show<UILoginPage>();
            Assert.False(page.tfLoginInvite.gameObject.activeSelf);
            Assert.False(page.PlayAsGuestButton.gameObject.activeSelf);
            Assert.False(page.LoginFacebookButton.gameObject.activeSelf);

            // The flag is static, so it is reset immediately after the Show call it affects.
            UINetworkPopup.banned = true;
            UIManager.Instance.Show<UILoginPage>();
            UINetworkPopup.banned = false;
            Assert.True(page.PlayAsGuestButton.gameObject.activeSelf);
        }
    }
}

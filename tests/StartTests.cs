/*
 * Runs a guest login from the preloader's button and checks the session, player name and unlocked
 * features it leaves behind.
 */
using golf;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void AGuestLogsInAndThePreloaderEnds()
    {
        using (TestGame game = new TestGame())
        {
            game.Tap("PlayAsGuestButton");

            Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
            Assert.Equal(create_session.realm_enum.GUEST, LoginManager.Instance.PlayerLoginData.realm);
            Assert.True(GameManager.Instance.SessionStateArrived);
            Assert.StartsWith("Guest", PlayerData.Instance.CoreDetails.DisplayNameRaw);
            // TestGame sets both locks to true at start, so false here shows they were cleared
            // during the login run.
            Assert.False(FirstGameplayTutorial.IsLocked);
            Assert.False(LuckyShotManager.IsLocked);
            Engine.Step();
            Assert.Null(Object.FindObjectOfType<Preloader>());
        }
    }
}

/*
 * Tests profile-related server traffic and the profile popup against the in-process server. The
 * constructor logs a second user in over a raw TCP socket with a length-prefixed protobuf request,
 * then logs the game in as a guest and waits for preloading to end. Tests then request user info,
 * fill and drive UIUserProfilePopup, and send leaderboard, free bonus and perk requests. They wait
 * on frames with RunUntil and read results from game state, the popup's text objects or the
 * server's users command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using golf;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : IDisposable
{
    private readonly TestGame game = new TestGame();
    // The other user: a Facebook player on another game.
    private readonly TcpClient other = new TcpClient();
    private readonly string otherId;

    public ProfileTests()
    {
        // The game field is initialized before this body runs, so the server and its TCP port
        // already exist here.
        other.Connect(IPAddress.Loopback, GolfNetworkManager.Instance.CurrentServerData.TcpPort);
        req login = new req { type = req.type_enum.CREATE_SESSION, create_session_data = new create_session { realm = create_session.realm_enum.FACEBOOK, facebook_id = "555" } };
        Serializer.SerializeWithLengthPrefix(other.GetStream(), login, PrefixStyle.Base128);
        // The reply is read from the same stream, and its user id is the one the tests later ask
        // the game about.
        otherId = Serializer.DeserializeWithLengthPrefix<req>(other.GetStream(), PrefixStyle.Base128).session_state_data.user_id;
        game.Tap("PlayAsGuestButton");
        Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
    }

    public void Dispose()
    {
        other.Dispose();
        game.Dispose();
    }

    private user_data OtherUser()
    {
        user_data got = null;
        OnGetUserInfo.SendUserInfoRequest(otherId, data => got = data);
        Assert.True(game.RunUntil(() => got != null));
        return got;
    }

    // An avatar picture where the game looks for the user's.
    private static void Avatar(string userId, UserAvatar.SizeTier size)
    {
        // Turns the avatar URL into a file path and writes a one-byte file there, creating its
        // folder first, so the game finds a file for that user and size.
        string path = new Uri(UserAvatar.GetAvatarUrl(userId, size)).LocalPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new byte[1]);
    }

    private static string Text(Component screen, string name)
    {
        return screen.transform.Find(name).GetComponent<Text>().text;
    }

    // Each club's label, and whether its lock shows.
    private static string[] Clubs(UIUserProfilePopup popup)
    {
        // Three club slots, each read as its label plus " (lock)" when the lock object is active,
        // for example "Locked (lock)".
        return Enumerable.Range(0, 3).Select(i => Text(popup, "Club" + i + "/level") + (popup.transform.Find("ClubLock" + i).gameObject.activeSelf ? " (lock)" : "")).ToArray();
    }

    // Taps the zoom and lets its animation, under a second, end.
    private void ZoomIn(UIUserProfilePopup popup)
    {
        game.Tap("zoomButton");
        Engine.RunFor(1f);
        Assert.True(popup.closeButtonCanvasGroup.interactable);
    }

    private void Back()
    {
        Input.PressKey(KeyCode.Escape);
        // One step lets the game handle the Escape press before the caller checks the result.
        Engine.Step();
    }

    [Fact]
    public void UserInfoFillsThePlayerAndGivesAnotherUserToTheCallback()
    {
        Assert.True(GameManager.Instance.UserInfoArrived);
        // Country and level are already filled in by the login the constructor waited for.
        Assert.Equal("US", PlayerData.Instance.ActivityDetails.CountryCode);
        Assert.Equal(1, PlayerData.Instance.ActivityDetails.Level);

        user_data user = OtherUser();

        Assert.Equal("Player" + otherId, user.display_name);
        Assert.Equal(new[] { 500, 600, 700 }, user.equipped_items.clubs);
    }

    [Fact]
    public void NeitherAFailedUserInfoNorThePlayersOwnGoesToTheCallback()
    {
        List<user_data> got = new List<user_data>();
        OnGetUserInfo.SendUserInfoRequest("nobody", got.Add);
        // The flag is cleared so the wait below ends only on the reply to the player's own
        // request, sent after the request for an unknown id; by then the list must still be empty.
        GameManager.Instance.UserInfoArrived = false;
        OnGetUserInfo.SendPlayerInfoRequest();

        Assert.True(game.RunUntil(() => GameManager.Instance.UserInfoArrived));
        Assert.Empty(got);
    }

    [Fact]
    public void ThePopupShowsTheGuestPlayerWithTheDefaultAvatarAndTheLockedClubs()
    {
        Avatar(PlayerData.Instance.Id, UserAvatar.SizeTier.Small);
        UIUserProfilePopup popup = UIManager.Instance.Show<UIUserProfilePopup>();
        popup.FillPlayer();
        // The condition is always false, so this only runs frames for 0.3 real seconds to let the
        // popup settle; the result is ignored.
        game.RunUntil(() => false, 0.3f);

        Assert.Equal("Guest_" + PlayerData.Instance.Id, popup.TfUserName.text);
        Assert.Equal("1", popup.TfLevel.text);
        Assert.Equal("US", popup.UserFlag.sprite.name);
        Assert.Same(PlayerData.Instance.DefaultAvatarSprite, popup.ImgUserAvatar.sprite);
        Assert.False(popup.BtZoomGo.activeSelf);
        Assert.Equal("Classic ball", Text(popup, "TfBallLabel"));
        Assert.Equal("0% (0 of 0)", Text(popup, "TfWinRateValue"));
        Assert.Equal(new[] { "Grass club", "Locked (lock)", "Locked (lock)" }, Clubs(popup));
    }

    [Fact]
    public void ThePopupShowsAnotherUserAndZoomsItsAvatarInAndOut()
    {
        Avatar(otherId, UserAvatar.SizeTier.Large);
        user_data user = OtherUser();
        // Set locally before Fill, so the popup shows these numbers: 1 win of 3 played gives 33%,
        // 1234567 is grouped as 1,234,567, and no country rank gives "-".
        user.level = 3;
        user.total_winnings = 1234567;
        user.games_won = 1;
        user.games_played = 3;
        user.best_rank_global = 5;
        UIUserProfilePopup popup = UIManager.Instance.Show<UIUserProfilePopup>();
        popup.Fill(user);

        // The zoom button showing is taken as the sign the avatar has loaded; the next line checks
        // the sprite is no longer the default.
        Assert.True(game.RunUntil(() => popup.BtZoomGo.activeSelf));
        Assert.NotSame(PlayerData.Instance.DefaultAvatarSprite, popup.ImgUserAvatar.sprite);
        Assert.Equal("1,234,567", Text(popup, "TfTotalWinningsValue"));
        Assert.Equal("33% (1 of 3)", Text(popup, "TfWinRateValue"));
        Assert.Equal("#5", Text(popup, "TfWorldRankValue"));
        Assert.Equal("-", Text(popup, "TfCountryRankRecordValue"));
        Assert.Equal(new[] { "Grass club", "Sand club", "Locked (lock)" }, Clubs(popup));

        CanvasGroup zoomed = popup.ZoomedImageContent.GetComponent<CanvasGroup>();
        ZoomIn(popup);
        Assert.Same(popup.ImgUserAvatar.sprite, popup.ZoomedImage.sprite);
        Assert.Equal(1f, zoomed.alpha);
        game.Tap("closeButtonCanvasGroup");
        Assert.True(game.RunUntil(() => !popup.ZoomedImageGo.activeSelf));
        Assert.Equal(0f, zoomed.alpha);

        // The second zoom is closed with Back instead: the first Escape closes only the zoomed
        // image and leaves the popup open, and the second closes the popup.
        ZoomIn(popup);
        Back();
        Assert.True(game.RunUntil(() => !popup.ZoomedImageGo.activeSelf));
        Assert.True(popup.gameObject.activeSelf);
        Back();
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void TheLeaderboardArrives()
    {
        leaderboard before = Manager<LeaderboardsManager>.Instance.CurrentLeaderboard;
        OnLeaderboard.Send();

        // Compares references, so any new leaderboard object assigned on reply ends the wait.
        Assert.True(game.RunUntil(() => Manager<LeaderboardsManager>.Instance.CurrentLeaderboard != before));
    }

    [Fact]
    public void AFreeBonusIsGrantedAndTheNextOneKeptByItsType()
    {
        FreeCoinsDataHandler bonus = FreeCoinsDataHandler.Instance;
        // The prize popup shows this local offer of 250 at once; the server's reply then replaces
        // it with its own offer of 100 and a positive wait time.
        bonus.FreeCoinsBonusData = new free_bonus { amount = 250 };
        OnGetFreeCoins.Send(collect_free_bonus_request.game_type_enum.COINS);

        UIGenericPrizePopup prize = UIManager.Instance.Get<UIGenericPrizePopup>();
        Assert.True(prize.gameObject.activeSelf);
        Assert.Equal("250", Text(prize, "TfAmount"));
        // -1 marks the offer as waiting for the reply; a positive time means the reply came.
        Assert.Equal(-1f, bonus.FreeCoinsBonusDataReceiveTime);
        Assert.True(game.RunUntil(() => bonus.FreeCoinsBonusDataReceiveTime > 0));
        Assert.Equal(100, bonus.FreeCoinsBonusData.amount);
        Assert.True(bonus.FreeCoinsBonusData.secs_until_available > 0);
        Assert.Contains("100 coins, 0 chests", game.Server.Command("users"));

        free_bonus coins = bonus.FreeCoinsBonusData;
        OnGetFreeCoins.Send(collect_free_bonus_request.game_type_enum.CHEST);
        Assert.Equal(-1f, bonus.FreeChestBonusDataReceiveTime);
        Assert.True(game.RunUntil(() => bonus.FreeChestBonusDataReceiveTime > 0));
        Assert.Equal(free_bonus.game_type_enum.CHEST, bonus.FreeChestBonusData.type);
        // The chest reply is stored apart: the coins offer is still the same object as before,
        // while the server now counts one chest.
        Assert.Same(coins, bonus.FreeCoinsBonusData);
        Assert.Contains("100 coins, 1 chests", game.Server.Command("users"));
    }

    [Fact]
    public void APerkIsConsumedForTheUser()
    {
        OnPerkRequest.Send(7);

        // Runs frames until the server's users listing shows perk 7 with a count of 2.
        Assert.True(game.RunUntil(() => game.Server.Command("users").Contains("perk 7: 2")));
    }
}

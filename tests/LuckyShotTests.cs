/*
 * Drives the lucky-shot minigame as a guest. The constructor logs in, Open taps the menu button,
 * and Shoot feeds a press, a downward drag and a release, one frame each. Stop places the ball
 * near the cup after a short shot. Results are read from which popups and page children are
 * active, and Restarted waits for the page to return with the flyer gone. Dispose undoes state
 * that outlives the game: the store's paid flag, owned lucky shots and UIManager.InputsEnabled.
 * FreeShotLost must run first in the premium tests, because the premium page only shows once the
 * free shot is spent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A guest's lucky shot against the server stand-in: the hole 1001, the ball at its first spawn point, whose
// straight drag of 140 pixels stops in the target's second area, of 120 short of it, of 150 in the hole.
public class LuckyShotTests : IDisposable
{
    private readonly TestGame game = new TestGame();

    public LuckyShotTests()
    {
        game.Tap("PlayAsGuestButton");
        Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
    }

    public void Dispose()
    {
        Paid(false);
        UserProducts products = PlayerData.Instance.UserProducts;
        // Adding the negative of the current count brings it to zero: with 2 owned,
        // UpdateLuckyShotOwned(-2).
        products.UpdateLuckyShotOwned(-products.GetLuckyShotsOwned());
        // InputsEnabled is static, so a test that ends while inputs are off would leave them off
        // for the next test.
        UIManager.InputsEnabled = true;
        game.Dispose();
    }

    private static UILuckyShotInGamePage Page
    {
        get { return UIManager.Instance.Get<UILuckyShotInGamePage>(); }
    }

    private static GolfPlayer Ball
    {
        get { return GameManager.Instance.ThePlayer; }
    }

    private static bool Shown<T>() where T : UIObject
    {
        return UIManager.Instance.Get<T>().gameObject.activeSelf;
    }

    private static bool On(string child)
    {
        return Page.transform.Find(child).gameObject.activeSelf;
    }

    // The store's answer to a purchase.
    private static void Paid(bool paid)
    {
        // The field is private and static, so it is set by reflection on a null target. If the
        // field is absent, GetField returns null and SetValue throws.
        typeof(Services.StoreBilling).GetField("paid", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, paid);
    }

    private static List<int> BallItems
    {
        // The ball slot's item list is compared before and after a test to show what the minigame
        // adds and removes.
        get { return Manager<CustomizationDataHolder>.Get().GetAllDataBySlot()[(int)CustomizationConstants.CustomizationItemSlotType.BALL].List; }
    }

    private void Open()
    {
        game.Tap("LuckyShotButton");
        // The wait also requires InputProvider to be enabled, since the page can be active before
        // input is accepted.
        Assert.True(game.RunUntil(() => Shown<UILuckyShotInGamePage>() && InputProvider.Instance.enabled));
    }

    // The page's button if any, then a straight drag back from the middle of the screen.
    private void Shoot(string button, float drag)
    {
        if (button != null)
        {
            game.Tap(button);
        }
        // Pointer events sent before the ball can shoot would not start a shot.
        Assert.True(game.RunUntil(() => Ball.CanShoot()));
        Vector3 from = new Vector3(500f, 900f, 0f);
        // Each pointer change is followed by its own Engine.Step, so the press, the drag to from.y
        // minus drag, and the release are seen in separate frames.
        Input.SetPointer(from, true);
        Engine.Step();
        Input.SetPointer(from + Vector3.down * drag, true);
        Engine.Step();
        Input.SetPointer(from + Vector3.down * drag, false);
        Engine.Step();
    }

    // The ball is stopped at the given distance short of the cup, after a shot.
    private void Stop(string button, float distance)
    {
        Shoot(button, 60f);
        // The ball is placed distance units short of the cup along -z, 0.1 above it. This sets the
        // stopping point exactly instead of relying on a drag length.
        Ball.MoveInstantly(Ball.CurrentHole.GetHolePos() + new Vector3(0f, 0.1f, -distance), true);
    }

    private bool Restarted()
    {
        // The page must be back and the result flyer hidden, so a restart is not confused with the
        // flyer still up.
        return game.RunUntil(() => Shown<UILuckyShotInGamePage>() && !UIManager.Instance.Get<UIFlyerLuckyShot>().gameObject.activeSelf);
    }

    private void FreeShotLost()
    {
        Open();
        Shoot("btFree", 120f);
        Assert.True(Restarted());
        // The premium page must be on and inputs enabled again before the calling test taps
        // anything.
        Assert.True(game.RunUntil(() => On("PremiumPage") && UIManager.InputsEnabled));
    }

    [Fact]
    public void TheButtonOpensTheHoleWithTheTargetTheGoldenBallAndTheFreePrizes()
    {
        Open();

        Assert.Equal(GameState.GameStateTypes.PlayingLuckyShot, GameManager.Instance.CurrentGameState);
        Assert.Equal(1001, Ball.CurrentHole.Id);
        // The target is parented to the current hole's transform.
        Assert.Same(Ball.CurrentHole.GetHoleTrans(), UnityEngine.Object.FindObjectOfType<LuckyShotTarget>().transform.parent);
        // Only x is compared, to 3 decimals, against the first spawn point.
        Assert.Equal(Ball.CurrentHole.GetSpawnPoint(0).transform.position.x, Ball.BallRigidbody.position.x, 3);
        Assert.Contains(1, BallItems);
        Assert.Contains(1001, BallItems);
        Assert.True(Manager<CameraManager>.Instance.OverrideInLuckyShotMode);
        Assert.True(On("FreePage") && On("btFree") && !On("PremiumPage"));
        Assert.Equal("200", Page.transform.Find("FreePage/FreePrize2/TfAmount").GetComponent<Text>().text);
    }

    // The server names a hole that the configuration lacks: the default hole opens.
    [Fact]
    public void AnUnknownHoleOpensTheDefaultHole()
    {
        UILuckyShotButton.IsClicked = true;
        // Hole 9999 is absent from the holes configuration. The response goes straight to the
        // network events, with the button's static flag set instead of a tap.
        GolfNetworkManager.Instance.Events.OnMessageReceived(new golf.req { type = golf.req.type_enum.LUCKY_SHOT_UPDATE_RESPONSE,
            lucky_shot_update_response_data = new golf.lucky_shot { holeId = 9999, prizeId = 1, spawnPointId = 1, already_won = { 0, 0, 0, 0 } } });

        Assert.True(game.RunUntil(() => Shown<UILuckyShotInGamePage>() && InputProvider.Instance.enabled));
        Assert.Equal(1001, Ball.CurrentHole.Id);
    }

    // The environment is fetched on demand, from a package server that no one answers.
    [Fact]
    public void AFailedEnvironmentDownloadShowsTheErrorAndTheHoleStillOpens()
    {
        ConfigurationManager.Instance.HolesConfigs.GetEnvConfig(1).DownloadRule = EnvironmentConfig.DownloadType.ON_DEMAND;
        // FreePort supplies a port with no listener, so the on-demand download of environment 1
        // fails.
        AssetBundles.AssetBundleManager.SetSourceAssetBundleURL("http://127.0.0.1:" + TestGame.FreePort() + "/");
        game.Tap("LuckyShotButton");

        // The error message appears first. The page and hole 1001 then open all the same.
        Assert.True(game.RunUntil(() => Shown<UIFeedbackMessage>()));
        Assert.True(game.RunUntil(() => Shown<UILuckyShotInGamePage>() && InputProvider.Instance.enabled));
        Assert.Equal(1001, Ball.CurrentHole.Id);
    }

    [Fact]
    public void AFreeShotInAnAreaWinsItsPrizeThenThePageTurnsPremium()
    {
        Open();
        // A 140-pixel drag stops in the second area, whose prize is the 200 checked below.
        Shoot("btFree", 140f);

        Assert.True(game.RunUntil(() => Shown<UILuckyShotPrizePopup>()));
        Assert.Equal("200", UIManager.Instance.Get<UILuckyShotPrizePopup>().transform.Find("TfAmount").GetComponent<Text>().text);
        UIManager.Instance.Hide<UILuckyShotPrizePopup>();
        Assert.True(Restarted());
        Assert.True(game.RunUntil(() => On("PremiumPage") && !On("FreePage")));
        // The won free prize is marked, and PayContent shows because no shots are owned.
        Assert.True(On("FreePage/FreePrize2/AchievedMark"));
        Assert.True(On("PayContent") && !On("ShotContent"));
        Assert.False(LuckyShotManager.Instance.IsFreeShotAvailable);
    }

    // The trigger lies on the way of a shot that would stop in the target.
    [Theory]
    [InlineData(120f, false)]
    [InlineData(140f, true)]
    public void AShotOutsideTheTargetOrIntoARespawnTriggerLosesAndRestarts(float drag, bool respawnTrigger)
    {
        Open();
        if (respawnTrigger)
        {
            // A trigger 3 units wide, 1 short of and 4 before the hole. With drag 140 it lies on a
            // path that would otherwise stop in the target, so that case loses only through the
            // trigger.
            GameObject trigger = new GameObject("RespawnTriggerLuckyShot", typeof(RespawnTriggerLuckyShot), typeof(BoxCollider));
            trigger.transform.position = Ball.CurrentHole.GetHolePos() + new Vector3(-1f, 0f, -4f);
            trigger.GetComponent<BoxCollider>().isTrigger = true;
            trigger.GetComponent<BoxCollider>().size = new Vector3(3f, 1f, 1f);
        }
        Shoot("btFree", drag);

        Assert.True(game.RunUntil(() => Shown<UIFlyerLuckyShot>()));
        Assert.True(UIManager.Instance.Get<UIFlyerLuckyShot>().transform.Find("LoseLabel").gameObject.activeSelf);
        Assert.True(Restarted());
        Assert.False(Shown<UILuckyShotPrizePopup>() || Shown<UIBoxPrizePopup>());
        // After a loss the ball is back at the first spawn point.
        Assert.Equal(Ball.CurrentHole.GetSpawnPoint(0).transform.position.x, Ball.BallRigidbody.position.x, 3);
    }

    [Fact]
    public void TheHoleWinsTheHoleBoxAndItsOpenBoxPage()
    {
        Open();
        // A 150-pixel drag ends in the hole, whose prize is a Silver box holding a single item.
        Shoot("btFree", 150f);

        Assert.True(game.RunUntil(() => Shown<UIBoxPrizePopup>()));
        UIManager.Instance.Hide<UIBoxPrizePopup>();
        Assert.True(Shown<UIOpenBoxPage>());
        BoxesManager boxes = Manager<BoxesManager>.Instance;
        Assert.Equal(BoxCategory.Silver, boxes.OpenedBoxCategory);
        Assert.Single(boxes.ItemsWon);
        UIManager.Instance.Hide<UIOpenBoxPage>();
        Assert.True(Restarted());
    }

    // The product gives three shots: the first is spent at once, the next by the premium button after a quit.
    [Fact]
    public void APaidPurchaseGivesShotsAndAfterAQuitTheButtonSpendsAnOwnedOne()
    {
        FreeShotLost();
        Paid(true);
        // The purchase gives three shots and one is spent at once, leaving 2 after this losing
        // 120-pixel shot.
        Shoot("btPremium", 120f);
        Assert.True(Restarted());
        Assert.Equal(2, PlayerData.Instance.UserProducts.GetLuckyShotsOwned());
        game.Tap("btBack");
        Open();
        // Owned shots switch the premium page from PayContent to ShotContent.
        Assert.True(On("PremiumPage") && On("ShotContent") && !On("PayContent"));

        game.Tap("btPremium");

        // The tap spends one owned shot, 2 to 1, hides the page and readies the ball, without
        // asking the store.
        Assert.Equal(1, PlayerData.Instance.UserProducts.GetLuckyShotsOwned());
        Assert.False(Shown<UILuckyShotInGamePage>());
        Assert.True(game.RunUntil(() => Ball.CanShoot()));
    }

    [Fact]
    public void WithoutShotsThePremiumButtonAsksTheStoreAndIsEnabledAgainWhenUnpaid()
    {
        FreeShotLost();
        Button premium = Page.transform.Find("btPremium").GetComponent<Button>();

        game.Tap("btPremium");

        // The button is disabled at once while the store is asked. Because paid is false, the
        // purchase fails and the button is enabled again.
        Assert.False(premium.interactable);
        Assert.True(game.RunUntil(() => premium.interactable));
    }

    // Each premium prize once, by kind: a timed box, cash, the hole's golden box, coins; then the end label.
    // The store pays: the shots are bought on the page to pay, then spent.
    [Fact]
    public void EachPremiumPrizeIsWonOnceByItsKindThenThePageEnds()
    {
        FreeShotLost();
        Paid(true);
        // Each Win waits for its restart before the next shot is taken, so the four prizes are won
        // one after another.
        Win(() => Stop("btPremium", 0.17f), BoxCategory.Bronze);
        Win(() => Stop("btPremium", 0.3f), "10", true);
        Win(() => Shoot("btPremium", 150f), BoxCategory.Gold);
        Win(() => Stop("btPremium", 0.5f), "500", false);

        Assert.True(On("EndLabel") && !On("btPremium"));
        Assert.Equal(0, LuckyShotManager.Instance.AvailablePrizes);
    }

    private void Win(Action shot, BoxCategory box)
    {
        shot();
        Assert.True(game.RunUntil(() => Shown<UIBoxPrizePopup>()));
        UIManager.Instance.Hide<UIBoxPrizePopup>();
        // The box category is read after the prize popup is hidden, once the open-box page holds
        // the opened box.
        Assert.Equal(box, Manager<BoxesManager>.Instance.OpenedBoxCategory);
        UIManager.Instance.Hide<UIOpenBoxPage>();
        Assert.True(Restarted());
    }

    private void Win(Action shot, string amount, bool cash)
    {
        shot();
        Assert.True(game.RunUntil(() => Shown<UILuckyShotPrizePopup>()));
        UILuckyShotPrizePopup popup = UIManager.Instance.Get<UILuckyShotPrizePopup>();
        Assert.Equal(amount, popup.transform.Find("TfAmount").GetComponent<Text>().text);
        // CashIcons is a private instance field of the popup's base class. Only the icon's
        // identity with element 2 is tested.
        Sprite[] cashIcons = (Sprite[])typeof(UIGenericPrizePopup).GetField("CashIcons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
        Assert.Equal(cash, popup.transform.Find("Icon").GetComponent<Image>().sprite == cashIcons[2]);
        popup.Hide();
        Assert.True(Restarted());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheQuitAndTheBackButtonEndTheMinigame(bool back)
    {
        // Copied so that changes the minigame makes to the live list cannot alter the snapshot.
        List<int> before = new List<int>(BallItems);
        Open();

        if (back)
        {
            Input.PressKey(KeyCode.Escape);
            // The Escape key is handled in the next frame. Both paths must leave the same state.
            Engine.Step();
        }
        else
        {
            game.Tap("btBack");
        }

        Assert.True(Shown<UIMain>() && !Shown<UILuckyShotInGamePage>());
        Assert.Equal(GameState.GameStateTypes.Menu, GameManager.Instance.CurrentGameState);
        Assert.Equal(before, BallItems);
        Assert.False(Manager<CameraManager>.Instance.OverrideInLuckyShotMode);
        Assert.True(InputProvider.Instance.enabled);
        // After leaving, shooting must not turn the stuck check back on: it is disabled first,
        // then checked after OnShoot.
        Ball.CheckBallStuck.enabled = false;
        Ball.OnShoot(0.5f, Vector3.forward);
        Assert.False(Ball.CheckBallStuck.enabled);
    }

    // The lucky shot turns the input off while it can't shoot; a match started after it is left is shot.
    [Fact]
    public void AMatchStartedAfterALuckyShotWasLeftIsShot()
    {
        FreeShotLost();
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(Shown<UIMain>());

        // A standard match for user 1 with one opponent.
        game.Server.Command("start 1 1");
        Assert.True(game.RunUntil(() => GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard && !GameManager.Instance.IsInCountDown));
        int[] grassClubStats = Manager<ClubsManager>.Instance.GetEquippedClubForTerrainType(TerrainType.Grass).Config.Stats;
        // Each stat level is one below the equipped grass club's stat: stats {3, 1} give levels
        // {2, 0}.
        Assert.Equal(Array.ConvertAll(grassClubStats, stat => stat - 1), GameManager.Instance.ThePlayer.PlayerClubStatHandler.Levels);
        // No page button is tapped; the drag is 180 pixels.
        Shoot(null, 180f);
        Assert.True(Ball.IsMoving());
    }

    [Fact]
    public void ADisconnectWhileOpeningEndsTheMinigame()
    {
        game.Tap("LuckyShotButton");
        // The camera override marks the minigame as opening. The server is stopped before it
        // finishes.
        Assert.True(game.RunUntil(() => Manager<CameraManager>.Instance.OverrideInLuckyShotMode));

        game.Server.Stop();

        Assert.True(game.RunUntil(() => !Manager<CameraManager>.Instance.OverrideInLuckyShotMode));
        // Five more seconds of frames show that the page does not appear late and that input stays
        // enabled.
        Engine.RunFor(5f);
        Assert.False(Shown<UILuckyShotInGamePage>());
        Assert.True(InputProvider.Instance.enabled);
    }

    [Fact]
    public void TheUpdateSetsTheLightAndTheTimeToTheNextFreeShot()
    {
        Assert.True(LuckyShotManager.Instance.IsFreeShotAvailable);
        // The free-shot label is on before any shot, matching the manager's flag.
        Assert.True(UIManager.Instance.Get<UIMain>().LuckyShotButton.transform.Find("FreeLabel").gameObject.activeSelf);

        FreeShotLost();

        Assert.Equal(new Vector3(-0.5f, -1f, 0.5f), CameraPlanesManager.Instance.LightDirection);
        Assert.Equal(86400f, LuckyShotManager.Instance.TimeReceivedToNextShot);
    }
}

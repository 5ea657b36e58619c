/*
 * Drives the ball through a TestGame, stepping the engine and checking positions, velocities,
 * ranks and states. Each test's constructor taps the guest login, waits for preloading, starts a
 * match with the server command and waits until standard play runs with the countdown over.
 * Console output goes into a synchronized writer, so a test can search the shot log, and Dispose
 * puts the console back. Helpers place a ball relative to the cup, turn a wanted shot into a
 * pointer drag, launch a ball as a relayed shot and add a sloped ground.
 */
using System;
using System.IO;
using golf.ownership_info;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ball in a match with one opponent on hole 1001: the cup at (0, 0, 8), the player's spawn at (-2.5, 0, 0).
public class BallTests : IDisposable
{
    /// <summary>
    /// The console from before the test, which Dispose puts back.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter written = new StringWriter();
    private readonly TextWriter log;
    private readonly TestGame game = new TestGame();

    public BallTests()
    {
        // Writes through the synchronized wrapper lock on it, so the lock (log) in a test holds
        // them off while the text is read.
        log = TextWriter.Synchronized(written);
        Console.SetOut(log);
        game.Tap("PlayAsGuestButton");
        Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
        game.Server.Command("start 1 1");
        Assert.True(game.RunUntil(() => GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard && !GameManager.Instance.IsInCountDown));
    }

    public void Dispose()
    {
        game.Dispose();
        // The console is restored only after the game is disposed, so output written while the
        // game shuts down still goes into the captured writer.
        Console.SetOut(console);
    }

    private static GolfPlayer Me
    {
        get { return GameManager.Instance.ThePlayer; }
    }

    private static GolfPlayer Rival
    {
        // The tests take index 0 of GetPlayers as the one opponent.
        get { return GameManager.Instance.GetPlayers()[0]; }
    }

    // The ball's centre on the ground, from the cup.
    private static Vector3 FromCup(float x, float z, float height = 0.1f)
    {
        // With the cup at (0, 0, 8), FromCup(0, -3) gives (0, 0.1, 5).
        return Me.CurrentHole.GetHolePos() + new Vector3(x, height, z);
    }

    // The ball's centre on the cup's floor.
    private static Vector3 InTheCup
    {
        // With the cup at (0, 0, 8), this is (0, -0.2, 8): below the cup's own level.
        get { return FromCup(0f, 0f, -0.2f); }
    }

    private static void Pointer(Vector3 drag, bool pressed)
    {
        // The drag is an offset from the fixed press point (540, 1000). Each call steps one frame,
        // so the game sees each pointer state on its own frame.
        Input.SetPointer(new Vector3(540f, 1000f, 0f) + drag, pressed);
        Engine.Step();
    }

    // The drag aiming the shot in the direction, seen from the camera, with the power (full: 0.35 of the screen).
    private static Vector3 DragFor(Vector3 direction, float power)
    {
        Vector3 forward = Manager<CameraManager>.Instance.CameraContainer.forward;
        forward.y = direction.y = 0f;
        forward.Normalize();
        direction.Normalize();
        Vector3 right = Vector3.Cross(Vector3.up, forward);
        // The direction is split along the camera's flat right and forward axes. It is negated
        // because the drag pulls away from the way the shot goes. On a screen 2000 high, straight
        // forward at power 0.5 gives (0, -350, 0), since 0.5 × 2000 × 0.35 = 350.
        return new Vector3(-Vector3.Dot(direction, right), -Vector3.Dot(direction, forward), 0f) * (power * Screen.height * 0.35f);
    }

    private static void Shoot(Vector3 direction, float power)
    {
        Pointer(Vector3.zero, true);
        Pointer(DragFor(direction, power), true);
        // Press, drag and release take three frames, and the release happens at the full drag.
        Pointer(DragFor(direction, power), false);
    }

    // Shot from the point as a relayed shot is.
    private static void Launch(GolfPlayer ball, Vector3 at, Vector3 velocity)
    {
        ball.MoveInstantly(at, true);
        // The ball is placed at the point first, then given the velocity as if another client had
        // shot from there.
        ball.OnShootFromNetwork(velocity, at);
    }

    // A ground 5 degrees downhill towards +z, its top through (50, 0, 0), away from the holes.
    private static void Ramp()
    {
        GameObject ramp = new GameObject("Ramp");
        ramp.layer = LayerMask.NameToLayer("Ground");
        ramp.transform.position = new Vector3(50f, -0.5f, 0f);
        ramp.transform.rotation = Quaternion.Euler(5f, 0f, 0f);
        // The box is 4 × 4 wide and 1 thick. Its centre is 0.5 below (50, 0, 0), so its top passes
        // through that point, and it sits on the Ground layer.
        ramp.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
    }

    [Fact]
    public void ABallInTheWaterGoesBackToItsShotPointOnce()
    {
        Vector3 shotPoint = Me.BallRigidbody.position;
        int spawns = 0;
        float fade = 0f;
        Me.Spawned += d =>
        {
            spawns++;
            // The fader's alpha is read inside the handler, so it shows how opaque the fader is at
            // the moment of the respawn.
            fade = UIManager.Instance.Fader.GetComponentInChildren<Image>(true).color.a;
        };
        // The shot is at half power towards (6, 0, 8), which the test expects to end in the water.
        Shoot(new Vector3(6f, 0f, 8f) - shotPoint, 0.5f);

        Assert.True(game.RunUntil(() => spawns == 1));
        Assert.Equal(shotPoint, Me.BallRigidbody.position);
        Assert.Equal(1f, fade);

        Me.MoveInstantly(FromCup(0f, -3f), true);
        Me.RespawnToLastShootPointDelayed(0.5f);
        Me.RespawnToLastShootPointDelayed(0f);
        // Neither request has moved the ball yet, not even the one with no delay.
        Assert.Equal(FromCup(0f, -3f), Me.BallRigidbody.position);
        Engine.RunFor(1f);
        // Two requests give only one more spawn, and it goes to the shot point, not to where the
        // ball was moved.
        Assert.Equal(2, spawns);
        Assert.Equal(shotPoint, Me.BallRigidbody.position);
    }

    [Fact]
    public void TheMagnetBendsABallToItsForcePointAndTheCupDrawsInASlowShotThatStopsShort()
    {
        Launch(Me, FromCup(-4f, -6f), new Vector3(0f, 0f, 5f));
        Engine.RunUntil(() => Me.IsKinematic, 1000);
        // The ball started on the line x = -4 and comes to rest 0.5 to 1.5 further towards -x.
        Assert.InRange(Me.BallRigidbody.position.x, -5.5f, -4.5f);

        // Without the cup's magnet this shot stops 0.7 short of the cup.
        Me.MoveInstantly(FromCup(-2.5f, -8f), true);
        // At 0.22 power the shot crosses about 8.4 towards the cup; the distance is the root of
        // 2.5² + 8².
        Shoot(FromCup(0f, 0f) - Me.BallRigidbody.position, 0.22f);
        Assert.True(Engine.RunUntil(() => Me.IsInHole, 500));
    }

    [Fact]
    public void TheCupMagnetHalvesASlowBallPushesAFastOneUpIgnoresOneTooHighAndHoldsAStillOne()
    {
        Launch(Me, FromCup(0.15f, 0f), new Vector3(2f, 0f, 0f));
        Engine.Step();
        // The ball moved at 2 and goes on at 0.8 to 1 after one frame.
        Assert.InRange(Me.BallRigidbody.velocity.x, 0.8f, 1f);
        Assert.True(Me.IsMagnetized);

        Me.MoveInstantly(FromCup(0f, -3f), true);
        // The ball moves away and one frame passes, so the next launch starts outside the magnet.
        Engine.Step();
        Launch(Me, FromCup(-1f, 0f), new Vector3(7f, 0f, 0f));
        // Within 20 frames the fast ball is thrown upward at more than 4.
        Assert.True(Engine.RunUntil(() => Me.BallRigidbody.velocity.y > 4f, 20));
        Engine.RunFor(0.5f);
        Assert.False(Me.IsInHole);

        Launch(Me, FromCup(0.15f, 0f, 4f), new Vector3(1f, 0f, 0f));
        Engine.Step();
        // Four above the cup the velocity is left exactly as launched.
        Assert.Equal(1f, Me.BallRigidbody.velocity.x);
        Assert.False(Me.IsMagnetized);

        // The inner radius is 0.4 and 0.4 a level of accuracy: 0.8 at level 1, 1.2 at level 2.
        Launch(Me, FromCup(1f, 0f), new Vector3(1f, 0f, 0f));
        Engine.Step();
        Assert.False(Me.IsMagnetized);
        Manager<ClubsManager>.Instance.SetStatsForGoldenShot(new[] { 1, 2, 1 });
        Launch(Me, FromCup(1f, 0f), new Vector3(1f, 0f, 0f));
        Engine.Step();
        // The same launch from 1 away is magnetized once SetStatsForGoldenShot has set the stats.
        Assert.True(Me.IsMagnetized);

        Me.MoveInstantly(FromCup(0.2f, 0f), true);
        // The ball placed 0.2 from the cup has no velocity, and the cup must still take it within
        // 100 frames.
        Assert.True(Engine.RunUntil(() => Me.IsInHole, 100));
    }

    [Fact]
    public void ABallStalledOnASteepSlopeIsPushedDownhillAfterTheWait()
    {
        // The stand-in's rolling friction holds a still ball up to about 5.7 degrees: 5 is steep past 3.
        // The ball rolls across the slope, so only the ground's normal gives the way down.
        Ramp();
        GameConstants.Instance.GameConstantsSO.MaxSlopeForRolling = 3f;
        // Input is disabled first, so the last assert shows whether the stall handling turned it
        // back on.
        Manager<InputsManager>.Instance.SetInputEnabled(false);
        Launch(Me, new Vector3(50f, 0.1f, 0f), new Vector3(1.5f, 0f, 0f));

        Engine.RunFor(3.2f);
        // After 3.2 s the ball has all but stopped.
        Assert.True(Me.BallRigidbody.velocity.magnitude < 0.025f);
        Engine.RunFor(0.5f);
        // Half a second later the ball rolls at more than 1 towards +z, down the ramp. Input stays
        // off because the ball was pushed instead of stopped.
        Assert.True(Me.BallRigidbody.velocity.z > 1f);
        Assert.False(Manager<InputsManager>.Instance.IsInputEnable);
    }

    [Fact]
    public void AStuckBallIsStoppedOnAGentleSlopeOrWhereRollingIsOff()
    {
        Ramp();
        // The same ramp serves both runs: first a 5-degree slope under a limit of 10 with the
        // check on, then a limit of 3 with the check off.
        foreach (bool steep in new[] { false, true })
        {
            GameConstants.Instance.GameConstantsSO.MaxSlopeForRolling = steep ? 3f : 10f;
            GameConstants.Instance.GameConstantsSO.EnableCheckBallStuckOnSlope = !steep;
            Manager<InputsManager>.Instance.SetInputEnabled(false);
            // The ball is launched at 1.5 towards -z, which is up the slope.
            Launch(Me, new Vector3(50f, 0.1f, 0f), new Vector3(0f, 0f, -1.5f));
            Engine.RunFor(2f);
            Assert.True(Me.IsKinematic);
            // Both cases end with the ball kinematic and input enabled again.
            Assert.True(Manager<InputsManager>.Instance.IsInputEnable);
        }
    }

    [Fact]
    public void TheBallShowsItsShadowAimCircleAndNameAndLogsEachShot()
    {
        Assert.True(Me.ShadowManager.ShadowProjectorGO.activeSelf);
        Assert.False(Me.ShadowManager.ShadowBlobGO.activeSelf);
        Assert.True(Rival.ShadowManager.ShadowBlobGO.activeSelf);
        // The rival's blob shadow lies 0.01 up, checked to 4 decimals.
        Assert.Equal(0.01f, Rival.ShadowManager.ShadowBlobGO.transform.position.y, 4);
        Assert.Same(UnityEngine.Object.FindObjectOfType<EnvData>(), EnvData.CurrentEnvData);

        Assert.Equal("Opponent2", Rival.uiObjects.transform.Find("nameText").GetComponent<Text>().text);
        Assert.True(Rival.uiObjects.transform.Find("nameHandler").gameObject.activeSelf);
        Assert.False(Rival.uiObjects.IsCircleEnabled);

        Transform circle = Me.uiObjects.transform.Find("circle");
        float power = 0f;
        // The power of the shot is captured from the InputBall event, so the log can be checked
        // for the same number.
        Me.GetComponentInChildren<InputBall>().Shot += (p, d) => power = p;
        Vector3 start = Me.BallRigidbody.position;
        Assert.True(Me.uiObjects.IsCircleEnabled);
        Pointer(Vector3.zero, true);
        Pointer(DragFor(Vector3.forward, 0.03f), true);
        // A drag of 0.03 power sets the aim circle's scale to 0.825 and leaves it shown.
        Assert.Equal(0.825f, circle.localScale.x, 4);
        Assert.True(Me.uiObjects.IsCircleEnabled);
        Pointer(DragFor(Vector3.forward, 0.2f), true);
        // At 0.2 power the circle is hidden while the pointer is still held.
        Assert.False(Me.uiObjects.IsCircleEnabled);
        Pointer(DragFor(Vector3.forward, 0.2f), false);
        Engine.Step();
        Assert.False(Me.uiObjects.IsCircleEnabled);
        // After the release and one more frame the circle stays hidden with zero scale.
        Assert.Equal(Vector3.zero, circle.localScale);

        Engine.RunUntil(() => Me.IsKinematic, 1000);
        lock (log)
        {
            Assert.Contains("POW =>  </color>" + power, written.ToString());
            // The log must name the shot's power and the distance from the shot point to where the
            // ball came to rest.
            Assert.Contains("DIST => </color>" + Vector3.Distance(start, Me.BallRigidbody.position), written.ToString());
        }
    }

    [Fact]
    public void ABotCatchesUpAfterAPauseWaitsWhileDisabledAndPlaysIntoTheHole()
    {
        GolfPlayer bot = Rival;
        bot.EnableBotAI(level_type.PRO, 1, 1001, 7);
        // Twenty seconds away take it from its spawn to the last point before the cup, which is left to play.
        bot.SimulateFuturePosition(20000);
        // Twenty seconds simulated land the bot at (0, 0, 4), the graph point 4 before the cup.
        Assert.Equal(FromCup(0f, -4f), bot.BallRigidbody.position);
        bot.DisableBotAI();
        Engine.RunFor(5f);
        // While disabled, the bot takes no shot in 5 seconds.
        Assert.Equal(0, bot.ShotsCount);

        bot.EnableBotAI(level_type.PRO, 1, 1001, 7);
        // Once enabled again, the bot shoots and goes into the cup within 1000 frames.
        Assert.True(Engine.RunUntil(() => bot.IsInHole, 1000));
        Assert.True(bot.ShotsCount > 0);
    }

    [Fact]
    public void TheCupTakesThePlayerAndABotAtOnceAndARemoteBallOnItsSecondEntryInRush()
    {
        GolfPlayer rival = Rival;
        Vector3 spawn = rival.BallRigidbody.position;
        for (int entry = 1; entry <= 3; entry++)
        {
            // The entries run in rush, standard, rush order.
            GameManager.Instance.SelectedGameplayType = entry == 2 ? GameManager.GameplayTypes.standard : GameManager.GameplayTypes.rush;
            rival.MoveInstantly(FromCup(0f, -3f), true);
            Engine.Step();
            // Each entry first steps 3 short of the cup, then drops into the cup.
            rival.MoveInstantly(InTheCup, true);
            Engine.Step();
            // Only the third entry, the second one in rush, completes the hole.
            Assert.Equal(entry == 3, rival.LastHoleCompleted);
        }
        // After the completed entry the ball is back at its spawn.
        Assert.Equal(spawn, rival.BallRigidbody.position);

        rival.EnableBotAI(level_type.PRO, 1, 1001, 7);
        Engine.Step();
        rival.MoveInstantly(InTheCup, true);
        Engine.Step();
        // As a bot, the same ball is taken on its first entry.
        Assert.True(rival.IsInHole);

        Me.MoveInstantly(InTheCup, true);
        Engine.Step();
        Assert.True(Me.IsInHole);
        // The player's ball is taken at once, and its shadow manager's object is hidden.
        Assert.False(Me.ShadowManager.gameObject.activeSelf);
    }

    [Fact]
    public void TheDistanceFollowsTheGraphToTheCupAndTheNearerBallRanksFirst()
    {
        Me.ComputeDistanceOnCurrentGraph();
        // From the spawn (-2.5, 0, 0) to the graph point (0, 0, 4) is √(2.5² + 4²) ≈ 4.717; adding
        // the 4 from there to the cup gives about 8.717.
        Assert.Equal(Mathf.Sqrt(2.5f * 2.5f + 4f * 4f) + 4f, Me.DistanceFromGoal, 4);

        Rival.MoveInstantly(FromCup(0f, -2f), true);
        // A tenth of a second lets the ranks catch up with the moved ball.
        Engine.RunFor(0.1f);
        Assert.Equal(new[] { 2, 1 }, new[] { Me.CurrentRank, Rival.CurrentRank });
        Me.MoveInstantly(FromCup(0f, -1f), true);
        Engine.RunFor(0.1f);
        // Moving the player 1 from the cup, nearer than the rival's 2, puts the player first.
        Assert.Equal(new[] { 1, 2 }, new[] { Me.CurrentRank, Rival.CurrentRank });
    }
}

/*
 * Runs a guest's matches and reads back the console output that the game and the server write.
 * Console.Out is replaced by a synchronized writer before the game is created, and the original is
 * restored only after the game is disposed. Logged locks that writer while reading it. Start asks
 * the server to begin a match and waits for the field-ready log, the end of the countdown and the
 * first UDP log. Some tests feed messages straight into GolfNetworkManager's events, and one opens
 * a second TCP client that speaks length-prefixed protobuf.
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
using Xunit;

// A guest's match against the server stand-in; the game's and the server's log is read back.
public class MatchTests : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter written = new StringWriter();
    private readonly TextWriter log;
    private readonly TestGame game;

    public MatchTests()
    {
        // The synchronized wrapper's methods lock on the wrapper itself, which is why Logged locks
        // on log and not on written.
        log = TextWriter.Synchronized(written);
        Console.SetOut(log);
        game = new TestGame();
        game.Tap("PlayAsGuestButton");
        Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
    }

    public void Dispose()
    {
        // The game is disposed first so its last output still reaches the captured writer.
        game.Dispose();
        Console.SetOut(console);
    }

    private bool Logged(string text)
    {
        lock (log)
        {
            return written.ToString().Contains(text);
        }
    }

    private static GameManager Game
    {
        get { return GameManager.Instance; }
    }

    // A match for the guest (user 1) and the given users, once its countdown is over.
    private void Start(int opponents, string users = "1")
    {
        // Start(2) sends "start 1 2": the comma-separated user list, then the number of extra
        // opponents.
        game.Server.Command("start " + users + " " + opponents);
        // The server relays UDP moves once it has paired the game's UDP ping with its TCP one.
        Assert.True(game.RunUntil(() => Logged("FIELD_READY, player 1 of match 1") && !Game.IsInCountDown && Logged("UDP from")));
    }

    [Fact]
    public void AMatchStartsWithItsOpponentsAndHolesAndTellsTheFieldIsReady()
    {
        Start(2);

        Assert.Equal(1u, Game.ThePlayer.ID);
        Assert.Equal(1u, GolfNetworkManager.Instance.ClientID);
        // The opponents are named by their match ids, 2 and 3.
        Assert.Equal(new[] { "Opponent2", "Opponent3" }, Game.GetPlayers().Select(p => p.PlayerDisplayName));
        Assert.Equal(new[] { 1001, 1002 }, OnGameStarting.LastLoadedEnvHoles);
        Assert.Equal(1001, Game.ThePlayer.CurrentHole.Id);
        Assert.Equal(new Vector3(-0.5f, -1f, 0.5f), CameraPlanesManager.Instance.LightDirection);
        // The matchmaking slots, inactive texts included, hold the player's name, the two
        // opponents and an empty fourth.
        Assert.Equal(new[] { PlayerData.Instance.CoreDetails.DisplayNameRaw, "Opponent2", "Opponent3", "" }, UIManager.Instance.Get<UIMatchmaking>().GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text).Take(4));
    }

    [Fact]
    public void ADragShootsTheBallIntoTheHoleAndTheServerScoresIt()
    {
        Start(1);

        Input.SetPointer(new Vector3(540f, 1000f, 0f), true);
        Engine.Step();
        // The pointer moves from y 1000 to 820, a drag of 180 pixels straight down.
        Input.SetPointer(new Vector3(540f, 820f, 0f), true);
        Engine.Step();
        Input.SetPointer(new Vector3(540f, 820f, 0f), false);
        Engine.Step();

        // Full power is a drag of 0.35 of the screen's height; the club's power level 1 adds nothing.
        Vector3 velocity = Game.ThePlayer.BallRigidbody.velocity;
        // 180 / (1920 × 0.35) = 180 / 672 ≈ 0.268 of full power, times PowMultiplier, compared to
        // 2 decimals.
        Assert.Equal(180f / (1920f * 0.35f) * Game.ThePlayer.PowMultiplier, velocity.magnitude, 2);
        Assert.True(velocity.z > 0f);
        Assert.True(game.RunUntil(() => Game.ThePlayer.IsInHole && Game.ThePlayer.TotalScore == 2));
        Assert.True(Logged("SHOT_TAKEN player 1") && Logged("HOLE_COMPLETED player 1 hole 1001"));
    }

    [Fact]
    public void TheOpponentsMoveShotAndHoleReachTheGameAndTheMatchGoesToTheNextHole()
    {
        Start(1);
        GolfPlayer rival = Game.GetPlayers()[0];

        // The first three numbers after player 2 are the position checked next, within 0.5 units.
        game.Server.Command("move 2 1 0.1 3 0 0 1");
        Assert.True(game.RunUntil(() => Vector3.Distance(rival.BallRigidbody.position, new Vector3(1f, 0.1f, 3f)) < 0.5f));
        game.Server.Command("shot 2 1 0.1 3 0 0 2");
        Assert.True(game.RunUntil(() => rival.ShotsCount == 1 && rival.IsMoving()));
        game.Server.Command("hole 2");
        Assert.True(game.RunUntil(() => rival.IsInHole && rival.TotalScore == 2));

        game.Server.Command("hole 1");
        // An x past 50 means the ball has moved on to the next hole, 1002.
        Assert.True(game.RunUntil(() => Game.ThePlayer.BallRigidbody.position.x > 50f));
        Assert.Equal(1002, Game.ThePlayer.CurrentHole.Id);
        Assert.Equal(1, rival.HoleCounter);
    }

    [Fact]
    public void QueueAndRequestsAreHandledAndADeclineLeavesTheMatch()
    {
        Start(1);
        // Pages are hidden and matchmaking shown, so the decline's return to the main page can be
        // observed.
        UIManager.Instance.HideAll<UIPage>();
        UIManager.Instance.Show<UIMatchmaking>();

        game.Server.Command("queue 1");
        game.Server.Command("request 1");
        // The leave is sent between the request and the decline. The server logs it as taking the
        // player out of the queue.
        OnLeaveGameQueue.Send();
        game.Server.Command("decline 1");

        Assert.True(game.RunUntil(() => UIManager.Instance.Get<UIMain>().gameObject.activeSelf));
        Assert.False(UIManager.Instance.Get<UIMatchmaking>().gameObject.activeSelf);
        Assert.Empty(Game.GetPlayers());
        Assert.False(Game.IsStartedPlaying);
        Assert.True(Logged("Utenti ora in coda: " + PlayerData.Instance.CoreDetails.DisplayNameRaw) && Logged("LEAVE_GAME_QUEUE_REQUEST -> out of the queue"));
        // No message reached the game without a handler.
        Assert.False(Logged("No handler"));
    }

    [Fact]
    public void APauseReachesTheMatchsOtherPlayerAndTheirsIsLogged()
    {
        using (TcpClient other = new TcpClient())
        {
            other.Connect(IPAddress.Loopback, GolfNetworkManager.Instance.CurrentServerData.TcpPort);
            NetworkStream stream = other.GetStream();
            // A 10-second read timeout makes a message that never comes fail the test instead of
            // hanging it.
            stream.ReadTimeout = 10000;
            Serializer.SerializeWithLengthPrefix(stream, new req { type = req.type_enum.CREATE_SESSION, create_session_data = new create_session() }, PrefixStyle.Base128);
            // The second session's user id from SESSION_STATE joins user 1 in a match with no
            // extra opponents.
            Start(0, "1," + Receive(stream, req.type_enum.SESSION_STATE).session_state_data.user_id);
            // The other client's match id is used to address its own pause message below.
            uint otherId = Receive(stream, req.type_enum.GAME_STARTING).game_starting_data.player_match_id;

            OnMinimizeGame.Send(true);
            minimize_game pause = Receive(stream, req.type_enum.MINIMIZE_GAME).minimize_game_data;
            Assert.True(pause.pause);
            Assert.Equal(Game.ThePlayer.ID, pause.match_id);

            // The pause flag is left unset, so the game logs this player as not in pause.
            Serializer.SerializeWithLengthPrefix(stream, new req { type = req.type_enum.MINIMIZE_GAME, minimize_game_data = new minimize_game { match_id = otherId } }, PrefixStyle.Base128);
            Assert.True(game.RunUntil(() => Logged("player: " + otherId + " is in pause: False")));
        }
    }

    /// <summary>
    /// Messages of other types are read and dropped until one of the wanted type arrives. A read
    /// past the stream's timeout throws.
    /// </summary>
    private static req Receive(Stream stream, req.type_enum type)
    {
        req message;
        do
        {
            message = Serializer.DeserializeWithLengthPrefix<req>(stream, PrefixStyle.Base128);
        }
        while (message.type != type);
        return message;
    }

    [Fact]
    public void PingsMeasureTheRttOverTcpAndTheUdpPangIsRead()
    {
        Assert.True(game.RunUntil(() => GolfNetworkManager.Instance.RTT > 0f && Logged("UDP from")));
        int frame = Engine.FrameCount;
        // Running 100 more frames gives later ping and UDP traffic time to log any failure checked
        // below.
        game.RunUntil(() => Engine.FrameCount > frame + 100);

        Assert.False(Logged("Unknown UDP packet type") || Logged("Exception"));
    }

    /// <summary>
    /// Builds a hole_completed for hole 1001 with the given rank entries and feeds it to the
    /// network events, bypassing the server.
    /// </summary>
    private static void HoleCompleted(uint id, bool suddenDeath, params rank_entry[] rank)
    {
        hole_completed data = new hole_completed { match_id = id, hole_id = 1001, start_sudden_death = suddenDeath, rank = rank.ToList() };
        GolfNetworkManager.Instance.Events.OnMessageReceived(new req { type = req.type_enum.HOLE_COMPLETED, hole_completed_data = data });
    }

    [Fact]
    public void InStandardARemotePlayerReachesTheHoleWithItsOwnRankEntryAndAnUnknownIdOnlyStartsSuddenDeath()
    {
        Start(2);
        GolfPlayer rival = Game.GetPlayers()[1];
        GolfPlayer[] all = { Game.GetPlayers()[0], rival, Game.ThePlayer };
        List<int> ranks = new List<int>();
        rival.RankChanged += ranks.Add;

        // Match id 3 is the rival. Only it scores, taking the 3 points from its own entry, and it
        // reports rank position 2. Player 2's entry changes nothing.
        HoleCompleted(3, false, new rank_entry { match_id = 2, points = 5, position = 1 }, new rank_entry { match_id = 3, points = 3, position = 2 });

        Assert.Equal(new[] { 0, 3, 0 }, all.Select(p => p.TotalScore));
        Assert.Equal(2, ranks[0]);
        Assert.True(rival.IsInHole);

        // An id that matches no player changes no score but starts sudden death, whose timer has
        // ended after 31 seconds.
        HoleCompleted(9, true, new rank_entry { match_id = 9, points = 7, position = 1 });
        Assert.Equal(new[] { 0, 3, 0 }, all.Select(p => p.TotalScore));
        Engine.RunFor(31f);
        Assert.True(Game.SuddenDeathTimerEnded);
    }

    [Fact]
    public void InRushARemotePlayerAheadGoesToItsNextHoleAndOneLevelWithThePlayerWaits()
    {
        Start(2);
        Game.SelectedGameplayType = GameManager.GameplayTypes.rush;
        GolfPlayer ahead = Game.GetPlayers()[0];
        GolfPlayer level = Game.GetPlayers()[1];
        Vector3 levelPosition = level.BallRigidbody.position;
        List<int> ranks = new List<int>();
        ahead.RankChanged += ranks.Add;

        // Player 2 completes a hole while the player has none, so it is ahead. It counts the hole
        // and its points, reports no rank and moves on to the next hole instead of staying in this
        // one.
        HoleCompleted(2, false, new rank_entry { match_id = 2, points = 3, position = 1 });
        Assert.Equal(1, ahead.HoleCounter);
        Assert.Equal(3, ahead.TotalScore);
        Assert.Empty(ranks);
        Assert.False(ahead.IsInHole);
        Assert.True(ahead.BallRigidbody.position.x > 50f);

        // The player's counter is raised to 1, so player 3 completing a hole is level with it and
        // waits where it is.
        Game.ThePlayer.UpdateHoleCounter();
        HoleCompleted(3, false, new rank_entry { match_id = 3, points = 1, position = 2 });
        Assert.Equal(1, level.HoleCounter);
        Assert.True(level.hasReachHoleDelayed);
        Assert.Equal(levelPosition, level.BallRigidbody.position);
    }
}

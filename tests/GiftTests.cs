/*
 * Runs the gift flow end to end against the in-process server: each test logs in by tapping a
 * button, fetches the friends list, then drives GiftFlow calls and server pushes. It checks both
 * the client's GolfGifts collections and what the server keeps for each user. The constructor
 * clears state reached through statics and singletons: the Facebook account id and failure switch,
 * the four GolfGifts collections and the pending app requests. xUnit does not reset that state
 * between tests. Call, Kept and Pushed wrap the three recurring steps: waiting on a callback,
 * reading the server's gift listing and waiting for a pushed entry to arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Services;
using Xunit;

public class GiftTests : IDisposable
{
    // The server knows two Facebook users, 1 (Facebook id 201) and 2 (202); the player logs in as user 3.
    private readonly TestGame game = new TestGame();

    public GiftTests()
    {
        game.Server.Command("facebook 201");
        game.Server.Command("facebook 202");
        // The player's own Facebook id. Gifts and requests kept for user 3 name it, as in
        // "SEND_GIFT 200 from 1".
        Facebook.AccountId = "200";
        Facebook.FailRequests = false;
        GolfGifts.Instance.Gifts.Clear();
        GolfGifts.Instance.GiftRequests.Clear();
        GolfGifts.Instance.GiftSentTimes.Clear();
        GolfGifts.Instance.GiftRequestSentTimes.Clear();
        // Nulled so a test can tell whether a friends fetch set it: a Facebook session leaves it
        // non-null, while a guest session leaves it null.
        GolfFacebook.Instance.PendingAppRequests = null;
    }

    public void Dispose()
    {
        // The switch is static, so it is cleared here as well as in the constructor. That keeps a
        // test that turned it on from affecting what runs next in the process.
        Facebook.FailRequests = false;
        game.Dispose();
    }

    private void LogIn(string button)
    {
        game.Tap(button);
        // RunUntil's result is asserted so that a login that never finishes preloading fails here,
        // not in a later step.
        Assert.True(game.RunUntil(() => Preloader.PreloadEndOperation));
    }

    // The game's log while the friends are fetched.
    private string FetchFriends()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is redirected only for the fetch, so the returned text holds just the
        // lines written while it ran.
        Console.SetOut(log);
        try
        {
            OnGetFriends.Send();
            // Checked right after Send, before any frame runs, to show the request was really
            // issued. The wait below would otherwise pass without one.
            Assert.True(OnGetFriends.IsWaitingForResponse);
            Assert.True(game.RunUntil(() => !OnGetFriends.IsWaitingForResponse));
        }
        finally
        {
            // Restored in finally so that a failed assertion does not leave later output going
            // into this private writer.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    private void LogInWithFriends()
    {
        LogIn("LoginFacebookButton");
        FetchFriends();
    }

    /// <summary>
    /// Turns a callback API into a value: null if the callback has not run within 5 seconds of
    /// frames, otherwise the bool it passed. A null result fails both Assert.True and Assert.False.
    /// </summary>
    private bool? Call(Action<Action<bool>> call)
    {
        bool? result = null;
        call(ok => result = ok);
        game.RunUntil(() => result != null, 5f);
        return result;
    }

    // What the server keeps for the user, with each id cut to the recipient's Facebook id: "SEND_GIFT 201 from 3".
    private string Kept(string userId)
    {
        // The greedy \S+ runs to the last underscore before the trailing digits, so a token such
        // as x_y_201 before " from" becomes 201. The message type is kept because a space
        // separates it.
        return Regex.Replace(game.Server.Command("gifts " + userId), @"\S+_(\d+) from", "$1 from");
    }

    private GiftData Pushed(string command)
    {
        // "giftrequest 3 1" does not start with "gift " (no space after "gift"), so request pushes
        // select the requests list.
        List<GiftData> list = command.StartsWith("gift ") ? GolfGifts.Instance.Gifts : GolfGifts.Instance.GiftRequests;
        // The count is read before the command so the wait can see the list grow. The new entry is
        // taken to be the last one.
        int count = list.Count;
        game.Server.Command(command);
        Assert.True(game.RunUntil(() => list.Count > count));
        return list.Last();
    }

    [Fact]
    public void AFacebookSessionsFriendsReachTheFriendsManager()
    {
        LogIn("LoginFacebookButton");

        string log = FetchFriends();

        Assert.Equal("201", FriendsManager.Instance.UserFriends.GetFriendData("1").StatusDetails.FacebookId);
        Assert.Equal("202", FriendsManager.Instance.UserFriends.GetFriendData("2").StatusDetails.FacebookId);
        Assert.NotNull(GolfFacebook.Instance.PendingAppRequests);
        // The count of 2 matches the two friends registered in the constructor.
        Assert.Contains("friends_list_received count=2", log);
    }

    [Fact]
    public void AGuestSessionsFriendsListIsIgnored()
    {
        // Friend 1 is seeded straight into the manager before a guest login. The checks below show
        // that a guest fetch neither replaces the list nor logs a receipt.
        FriendsManager.Instance.OnFriendsListReceived(new List<golf.friend_info> { new golf.friend_info { user_id = "1", facebook_id = "201" } });
        LogIn("PlayAsGuestButton");

        string log = FetchFriends();

        Assert.NotNull(FriendsManager.Instance.UserFriends.GetFriendData("1"));
        Assert.Null(GolfFacebook.Instance.PendingAppRequests);
        Assert.DoesNotContain("friends_list_received", log);
    }

    [Fact]
    public void GiftsAndRequestsReachTheFriendsOnTheServer()
    {
        LogInWithFriends();

        Assert.True(Call(done => GiftFlow.SendGift("1", done)));
        Assert.True(Call(done => GiftFlow.SendGifts(new List<string> { "1", "2" }, done)));
        Assert.True(Call(done => GiftFlow.RequestGifts(new List<string> { "2" }, done)));

        // User 1 is reached both by SendGift and by SendGifts, hence two entries, each naming
        // recipient Facebook id 201 and sender 3.
        Assert.Equal("SEND_GIFT 201 from 3, SEND_GIFT 201 from 3", Kept("1"));
        Assert.Equal("SEND_GIFT 202 from 3, SEND_GIFT_REQUEST 202 from 3", Kept("2"));
        // The keys are recipients' Facebook ids, not user ids. They are sorted so the comparison
        // does not depend on key order.
        Assert.Equal(new[] { "201", "202" }, GolfGifts.Instance.GiftSentTimes.Keys.OrderBy(k => k));
        Assert.Equal(new[] { "202" }, GolfGifts.Instance.GiftRequestSentTimes.Keys);
    }

    [Fact]
    public void PushedGiftsAndRequestsAreKeptAndAccepted()
    {
        LogInWithFriends();

        // "gift 3 1" puts a gift from user 1 into user 3's list. The client entry carries the
        // sender's user id 1 and Facebook id 201.
        GiftData gift = Pushed("gift 3 1");
        Assert.Equal("1", gift.CoreDetails.Id);
        Assert.Equal("201", gift.FacebookId);
        Assert.False(gift.IsFreeGift);
        Assert.True(Call(done => GiftFlow.AcceptGift(gift, done)));
        // Accepting consumes the gift on the server, so nothing is left for user 3.
        Assert.Equal("no gifts", Kept("3"));

        GiftData returned = Pushed("gift 3 2");
        // Consumes the gift from user 2 and sends one back, which the server then keeps for user 2
        // from 3.
        Assert.True(Call(done => GiftFlow.AcceptGiftAndReturn(returned, done)));
        Assert.DoesNotContain(returned, GolfGifts.Instance.Gifts);
        Assert.Equal("SEND_GIFT 202 from 3", Kept("2"));

        GiftData request = Pushed("giftrequest 3 1");
        // Accepting a request sends its sender, user 1, a gift.
        Assert.True(Call(done => GiftFlow.AcceptGiftRequest(request, done)));
        Assert.Empty(GolfGifts.Instance.GiftRequests);
        Assert.Equal("SEND_GIFT 201 from 3", Kept("1"));

        GiftFlow.AcceptAllData all = new GiftFlow.AcceptAllData
        {
            giftsToConsume = new List<GiftData> { Pushed("gift 3 1") },
            giftRequestsToConsume = new List<GiftData> { Pushed("giftrequest 3 2") },
            userIdsToSendGiftsTo = new List<string> { "2" }
        };
        // User 2 is named both by the request and by the send list, yet gains one gift, not two.
        // The second entry checked below is the one returned earlier.
        Assert.True(Call(done => GiftFlow.AcceptAll(all, done)));
        Assert.Equal("no gifts", Kept("3"));
        Assert.Equal("SEND_GIFT 202 from 3, SEND_GIFT 202 from 3", Kept("2"));
        Assert.Empty(GolfGifts.Instance.GiftRequests);
    }

    [Fact]
    public void AFacebookFailureStopsTheChainAndGivesFalse()
    {
        LogInWithFriends();
        GiftData gift = Pushed("gift 3 1");
        Facebook.FailRequests = true;

        Assert.False(Call(done => GiftFlow.AcceptGiftAndReturn(gift, done)));

        // Frames run for a further 0.3 seconds, so any step queued after the failure would have
        // time to show up in the checks below.
        game.RunUntil(() => false, 0.3f);
        // The gift is still on the server for user 3, nothing reached user 1, the client still
        // lists the gift and no send time was recorded. None of the later steps ran.
        Assert.Equal("SEND_GIFT 200 from 1", Kept("3"));
        Assert.Equal("no gifts", Kept("1"));
        Assert.Contains(gift, GolfGifts.Instance.Gifts);
        Assert.Empty(GolfGifts.Instance.GiftSentTimes);
    }

    [Fact]
    public void NoRecipientsSkipFacebook()
    {
        LogInWithFriends();
        Facebook.FailRequests = true;

        // With Facebook requests failing, an empty recipient list still gives true, so no Facebook
        // request is made for zero recipients.
        Assert.True(Call(done => GiftFlow.SendGifts(new List<string>(), done)));
    }

    [Fact]
    public void OnlyTheRequestsOfTheFriendsGiftedAreConsumed()
    {
        LogInWithFriends();
        GiftData fromFirst = Pushed("giftrequest 3 1");
        GiftData fromSecond = Pushed("giftrequest 3 2");

        GiftFlow.AcceptAllData all = new GiftFlow.AcceptAllData { giftsToConsume = new List<GiftData>(), giftRequestsToConsume = new List<GiftData> { fromFirst, fromSecond }, userIdsToSendGiftsTo = new List<string> { "1" } };
        Assert.True(Call(done => GiftFlow.AcceptAll(all, done)));

        // Only the request from user 1, whose sender was gifted, is consumed. The one from user 2
        // stays both on the server and in the client list.
        Assert.Equal("SEND_GIFT_REQUEST 200 from 2", Kept("3"));
        Assert.Equal(new[] { fromSecond }, GolfGifts.Instance.GiftRequests);
    }

    [Fact]
    public void AServerStepCountsOnlyTheResponsesOfItsOwnType()
    {
        LogInWithFriends();
        List<GiftData> gifts = new List<GiftData> { Pushed("gift 3 1"), Pushed("gift 3 2") };
        bool? result = null;

        // The consume step now waits for two answers; the server's own stay queued until the next frame.
        GiftFlow.AcceptAll(new GiftFlow.AcceptAllData { giftsToConsume = gifts, giftRequestsToConsume = new List<GiftData>(), userIdsToSendGiftsTo = new List<string>() }, ok => result = ok);
        // These responses of other types, and a first ConsumeGift alone, must not complete a step
        // that counts two ConsumeGift answers.
        OnGiftAction.OnGiftActionResponseReceived(OnGiftAction.GiftActionResponse.SendGift);
        OnGiftAction.OnGiftActionResponseReceived(OnGiftAction.GiftActionResponse.SendGiftRequest);
        OnGiftAction.OnGiftActionResponseReceived(OnGiftAction.GiftActionResponse.ConsumeGiftRequest);
        OnGiftAction.OnGiftActionResponseReceived(OnGiftAction.GiftActionResponse.ConsumeGift);
        Assert.Null(result);

        // The second ConsumeGift completes the step within this call, with no frame run, so the
        // result is already set.
        OnGiftAction.OnGiftActionResponseReceived(OnGiftAction.GiftActionResponse.ConsumeGift);
        Assert.True(result);
    }
}

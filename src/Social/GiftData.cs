using golf;

/// <summary>
/// A gift or gift request that a friend sent, as the server's gift message carries it.
/// </summary>
public class GiftData
{
    public string Id;
    public int Amount;
    public CoreUserDetails CoreDetails;
    /// <summary>A gift that came with no Facebook request: the game's own, not a friend's send.</summary>
    public bool IsFreeGift;

    public GiftData(gift_action action)
    {
        Id = action.object_id;
        Amount = action.amount;
        CoreDetails = new CoreUserDetails { Id = action.other_party.user_id, DisplayNameRaw = action.other_party.display_name };
        IsFreeGift = string.IsNullOrEmpty(action.fb_request_id);
    }

    /// <summary>The sender's Facebook id, from the friends list; null for a sender who is not a friend.</summary>
    public string FacebookId
    {
        get
        {
            FriendData friend = FriendsManager.Instance.UserFriends.GetFriendData(CoreDetails.Id);
            return friend != null ? friend.StatusDetails.FacebookId : null;
        }
    }
}

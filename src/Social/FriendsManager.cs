using System.Collections.Generic;
using golf;

/// <summary>
/// The player's friends, as the server's friends list gives them.
/// </summary>
public class FriendsManager
{
    private static FriendsManager instance;

    public static FriendsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FriendsManager();
            }
            return instance;
        }
    }

    public UserFriends UserFriends { get; private set; }

    private FriendsManager()
    {
        UserFriends = new UserFriends(new List<friend_info>());
    }

    public void OnFriendsListReceived(List<friend_info> friends)
    {
        UserFriends = new UserFriends(friends);
    }
}

public class UserFriends
{
    private readonly Dictionary<string, FriendData> friendsByUserId = new Dictionary<string, FriendData>();

    public UserFriends(List<friend_info> friends)
    {
        foreach (friend_info friend in friends)
        {
            friendsByUserId[friend.user_id] = new FriendData(friend);
        }
    }

    /// <summary>Null for a user who is not a friend.</summary>
    public FriendData GetFriendData(string userId)
    {
        FriendData friend;
        friendsByUserId.TryGetValue(userId, out friend);
        return friend;
    }
}

public class FriendData
{
    public class FriendStatusDetails
    {
        public string FacebookId;
    }

    public FriendStatusDetails StatusDetails;

    public FriendData(friend_info friend)
    {
        StatusDetails = new FriendStatusDetails { FacebookId = friend.facebook_id };
    }
}

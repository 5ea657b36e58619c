// Stands in for the game's server: friends and gifts. A Facebook user's friends are the other Facebook
// users that the server knows; a guest has none. A gift or gift request goes to the Facebook user that it
// names, is kept among that user's received items until consumed, and is pushed to the user's game if it
// has a session. Console commands add a Facebook user and push a gift or request from a friend.
using System.Collections.Generic;
using System.Linq;
using golf;

namespace GameServer
{
    public partial class Server
    {
        private readonly Dictionary<User, List<gift_action>> received = new Dictionary<User, List<gift_action>>();
        private int lastPushedGift;

        private string GiftCommand(string[] words)
        {
            if (words[0] == "facebook")
            {
                return FacebookUser(words[1]).ToString();
            }
            User user = users.Find(u => u.Data.user_id == words[1]);
            if (user == null)
            {
                return "no user " + words[1];
            }
            if (words[0] == "gifts")
            {
                return string.Join(", ", Received(user).Select(g => g.type + " " + g.object_id + " from " + g.other_party.user_id).DefaultIfEmpty("no gifts"));
            }
            User friend = users.Find(u => u.Data.user_id == words[2]);
            if (friend == null || friend == user || friend.FacebookId == null || user.FacebookId == null)
            {
                return words[2] + " is not a friend of " + words[1];
            }
            string requestId = "push" + ++lastPushedGift;
            gift_action_type type = words[0] == "gift" ? gift_action_type.SEND_GIFT : gift_action_type.SEND_GIFT_REQUEST;
            Deliver(friend, user, new gift_action { type = type, object_id = requestId + "_" + user.FacebookId, fb_request_id = type == gift_action_type.SEND_GIFT ? requestId : null });
            return type + " " + requestId + "_" + user.FacebookId + " from " + friend.Data.user_id + " to " + user.Data.user_id;
        }

        /// <summary>The Facebook user with that id, made known to the server if it was not yet.</summary>
        private User FacebookUser(string facebookId)
        {
            User user = users.Find(u => u.FacebookId == facebookId);
            if (user == null)
            {
                string id = (users.Count + 1).ToString();
                user = new User(id, "Player" + id, facebookId, DailyFreeLuckyShotPrizes());
                users.Add(user);
            }
            return user;
        }

        private List<gift_action> Received(User user)
        {
            List<gift_action> items;
            if (!received.TryGetValue(user, out items))
            {
                received[user] = items = new List<gift_action>();
            }
            return items;
        }

        /// <summary>Keeps the gift or request for the recipient and pushes it to its game, from the sender.</summary>
        private void Deliver(User from, User to, gift_action gift)
        {
            gift.other_party = new gifting_exchange_party { user_id = from.Data.user_id, display_name = from.Data.display_name };
            Received(to).Add(gift);
            Client game = ClientOf(to.Data.user_id);
            if (game != null)
            {
                Log(game, "<- GIFT_ACTION_REQUEST " + gift.type + " " + gift.object_id + " from " + from.Data.user_id);
                Send(game, new req { type = req.type_enum.GIFT_ACTION_REQUEST, gift_action_request_data = gift });
            }
        }

        private req GetFriends(Client client, req request)
        {
            req answer = new req { type = req.type_enum.GET_FRIENDS_RESPONSE };
            lock (gate)
            {
                if (client.User.FacebookId != null)
                {
                    answer.get_friend_response_data = users.Where(u => u.FacebookId != null && u != client.User)
                        .Select(u => new friend_info { user_id = u.Data.user_id, display_name = u.Data.display_name, facebook_id = u.FacebookId }).ToList();
                }
            }
            Log(client, "GET_FRIENDS_REQUEST -> " + answer.get_friend_response_data.Count + " friends");
            return answer;
        }

        /// <summary>
        /// A send names its recipient by Facebook id; a consume names the received item by its id. Each is
        /// answered with a result of its type, whether or not the recipient or item was found.
        /// </summary>
        private req GiftAction(Client client, req request)
        {
            gift_action action = request.gift_action_request_data;
            lock (gate)
            {
                string outcome;
                if (action.type == gift_action_type.SEND_GIFT || action.type == gift_action_type.SEND_GIFT_REQUEST)
                {
                    User to = users.Find(u => u.FacebookId != null && u.FacebookId == action.other_party.user_id);
                    outcome = to == null ? "no Facebook user " + action.other_party.user_id : "kept for user " + to.Data.user_id;
                    if (to != null)
                    {
                        Deliver(client.User, to, new gift_action { type = action.type, object_id = action.object_id, amount = action.amount, fb_request_id = action.fb_request_id });
                    }
                }
                else
                {
                    gift_action_type sent = action.type == gift_action_type.CONSUME_GIFT ? gift_action_type.SEND_GIFT : gift_action_type.SEND_GIFT_REQUEST;
                    outcome = Received(client.User).RemoveAll(g => g.type == sent && g.object_id == action.object_id) > 0 ? "consumed" : "not found";
                }
                Log(client, "GIFT_ACTION_REQUEST " + action.type + " " + action.object_id + " -> " + outcome);
            }
            return new req { type = req.type_enum.GIFT_ACTION_RESPONSE, gift_action_response_data = new gift_action_result { type = action.type } };
        }
    }
}

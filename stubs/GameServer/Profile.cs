// Stands in for the game's server: the leaderboard of its users, the free bonuses (coins and a chest,
// each collected once per wait) and the perks that a user consumes.
using System;
using System.Linq;
using golf;

namespace GameServer
{
    public partial class Server
    {
        private const int FreeCoinsAmount = 100;
        private const int FreeChestAmount = 1;
        private const int FreeBonusWaitSeconds = 4 * 60 * 60;
        private const int StartingPerks = 3;

        private req GetLeaderboard(Client client, req request)
        {
            lock (gate)
            {
                // The leaderboard message carries no fields: the ranking by total winnings shows in the log only.
                Log(client, "GET_LEADERBOARD_REQUEST " + request.user_info_request_data + " -> GET_LEADERBOARD_RESPONSE: "
                    + string.Join(", ", users.OrderByDescending(u => u.Data.total_winnings).Select(u => u.Data.display_name + " " + u.Data.total_winnings)));
            }
            return new req { type = req.type_enum.GET_LEADERBOARD_RESPONSE, get_leaderboard_response_data = new leaderboard() };
        }

        /// <summary>Grants the bonus of the type asked for if it is due, and answers the next one of that type.</summary>
        private req CollectFreeBonus(Client client, req request)
        {
            free_bonus.game_type_enum type = (free_bonus.game_type_enum)request.collect_free_bonus_request_data.type;
            int amount = type == free_bonus.game_type_enum.COINS ? FreeCoinsAmount : FreeChestAmount;
            lock (gate)
            {
                User user = client.User;
                DateTime next;
                bool due = !user.NextFreeBonus.TryGetValue(type, out next) || next <= DateTime.UtcNow;
                if (due)
                {
                    if (type == free_bonus.game_type_enum.COINS)
                    {
                        user.Coins += amount;
                    }
                    else
                    {
                        user.Chests += amount;
                    }
                    next = user.NextFreeBonus[type] = DateTime.UtcNow.AddSeconds(FreeBonusWaitSeconds);
                }
                int secs = (int)Math.Ceiling((next - DateTime.UtcNow).TotalSeconds);
                Log(client, "COLLECT_FREE_BONUS_REQUEST " + type + (due ? " -> granted " + amount : " -> not due") + ", next in " + secs + " s; user " + user);
                return new req
                {
                    type = req.type_enum.COLLECT_FREE_BONUS_RESPONSE,
                    collect_free_bonus_response_data = new collect_free_bonus_result { next_bonus = new free_bonus { type = type, amount = amount, secs_until_available = secs } }
                };
            }
        }

        /// <summary>Consumes one of the perk, if the user has one left; each perk starts with StartingPerks.</summary>
        private req ConsumePerk(Client client, req request)
        {
            uint id = request.consume_perk_request_data.perk_id;
            lock (gate)
            {
                int left;
                if (!client.User.Perks.TryGetValue(id, out left))
                {
                    left = StartingPerks;
                }
                client.User.Perks[id] = Math.Max(0, left - 1);
                Log(client, "CONSUME_PERK_REQUEST " + id + (left > 0 ? " -> consumed" : " -> none left") + "; user " + client.User);
            }
            return new req { type = req.type_enum.CONSUME_PERK_RESPONSE };
        }
    }
}

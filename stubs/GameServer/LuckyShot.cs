// Stands in for the game's server: the lucky-shot minigame. A user plays the daily free prize set; its
// shot, won or lost, moves the user to the premium set until the next free shot is due. A shot taken
// lets one result through: the prize of that area of the set (none for -1, or for a premium prize
// already won), each won premium prize once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using golf;

namespace GameServer
{
    public partial class Server
    {
        private static readonly TimeSpan FreeLuckyShotEvery = TimeSpan.FromDays(1);
        // The spawn points are numbered from 1; as a match takes the first environment, the lucky shot takes the first hole and spawn point.
        private const int LuckyShotSpawnPoint = 1;

        private readonly HashSet<User> luckyShotsTaken = new HashSet<User>();

        private req LuckyShotUpdate(Client client, req request)
        {
            lock (gate)
            {
                User user = client.User;
                if (user.LuckyShotPrizes != DailyFreeLuckyShotPrizes() && DateTime.UtcNow >= user.NextFreeLuckyShot)
                {
                    SetLuckyShotPrizes(user, DailyFreeLuckyShotPrizes());
                }
                lucky_shot state = user.LuckyShot();
                state.holeId = Ids(Sheet("holes"), r => true)[0];
                state.spawnPointId = LuckyShotSpawnPoint;
                state.light_direction = LightDirection;
                Log(client, "LUCKY_SHOT_UPDATE_REQUEST -> hole " + state.holeId + ", prizes " + state.prizeId + ", spawn point " + state.spawnPointId
                    + ", free in " + state.secs_until_next_free_lucky_shot + " s, won " + string.Join(",", state.already_won));
                return new req { type = req.type_enum.LUCKY_SHOT_UPDATE_RESPONSE, lucky_shot_update_response_data = state };
            }
        }

        private req LuckyShotTaken(Client client, req request)
        {
            lock (gate)
            {
                luckyShotsTaken.Add(client.User);
                Log(client, "MINIGAME_REQUEST: shot taken with prize set " + client.User.LuckyShotPrizes);
            }
            return null;
        }

        private req LuckyShotResult(Client client, req request)
        {
            lock (gate)
            {
                User user = client.User;
                int area = request.minigame_result_data.result;
                List<JsonElement> prizes = Sheet("luckyShotPrizes").EnumerateArray().Where(r => r.GetProperty("id").GetInt32() == user.LuckyShotPrizes).ToList();
                bool free = user.LuckyShotPrizes == DailyFreeLuckyShotPrizes();
                bool taken = luckyShotsTaken.Remove(user);
                minigame_response response = new minigame_response { result = minigame_response.result_enum.Failure, prize = new user_info_update() };
                if (taken && area >= 0 && area < prizes.Count && (free || user.LuckyShotWon[area] == 0))
                {
                    response.result = minigame_response.result_enum.Success;
                    SetLuckyShotPrize(response, prizes[area]);
                    user.LuckyShotWon[area] = 1;
                }
                if (taken && free)
                {
                    user.NextFreeLuckyShot = DateTime.UtcNow + FreeLuckyShotEvery;
                    SetLuckyShotPrizes(user, Ids(Sheet("luckyShotPrizes"), r => r.GetProperty("tag").GetString().ToLower() == "premium")[0]);
                }
                Log(client, "MINIGAME_RESULT " + area + (taken ? "" : " without a shot") + " -> " + response.result
                    + (response.result == minigame_response.result_enum.Success ? " " + response.prize.type + " " + response.prize.delta_amount + " " + response.timed_bag_id : ""));
                return new req { type = req.type_enum.MINIGAME_RESPONSE, minigame_response_data = response };
            }
        }

        private static void SetLuckyShotPrizes(User user, int prizes)
        {
            user.LuckyShotPrizes = prizes;
            for (int i = 0; i < user.LuckyShotWon.Count; i++)
            {
                user.LuckyShotWon[i] = 0;
            }
        }

        /// <summary>Coins or cash by name; else a box by id, timed or golden by its sheet, with one of the items that are no default.</summary>
        private void SetLuckyShotPrize(minigame_response response, JsonElement row)
        {
            string name = row.GetProperty("prize").GetString();
            response.prize.delta_amount = row.GetProperty("amount").GetInt32();
            if (!int.TryParse(name, out int box))
            {
                response.prize.type = name.ToLower() == "coins" ? user_info_update.type_enum.Coins : user_info_update.type_enum.Cash;
                return;
            }
            bool timed = Ids(Sheet("timedBoxes"), r => true).Contains(box);
            response.prize.type = timed ? user_info_update.type_enum.ProgBag : user_info_update.type_enum.ProgGoldenBag;
            response.prize.product_id = box;
            response.timed_bag_id = (uint)box;
            List<int> items = Ids(Sheet("customizationItems"), r => !r.GetProperty("tag").GetString().EndsWith("_default"));
            response.items_won.Add(items[Random.Shared.Next(items.Count)]);
        }
    }
}

// Stands in for the game's server: one player's state, kept in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using golf;

namespace GameServer
{
    public class User
    {
        public readonly user_data Data;
        public readonly string FacebookId;
        public int LuckyShotPrizes;
        public DateTime NextFreeLuckyShot = DateTime.UtcNow;
        public readonly List<int> LuckyShotWon = new List<int> { 0, 0, 0, 0 };
        public int Coins;
        public int Chests;
        public readonly Dictionary<free_bonus.game_type_enum, DateTime> NextFreeBonus = new Dictionary<free_bonus.game_type_enum, DateTime>();
        public readonly Dictionary<uint, int> Perks = new Dictionary<uint, int>();

        public User(string id, string displayName, string facebookId, int luckyShotPrizes)
        {
            Data = new user_data { user_id = id, display_name = displayName, level = 1, country_code = "US", equipped_items = new equipped_items() };
            FacebookId = facebookId;
            LuckyShotPrizes = luckyShotPrizes;
        }

        public lucky_shot LuckyShot()
        {
            int secs = (int)Math.Ceiling((NextFreeLuckyShot - DateTime.UtcNow).TotalSeconds);
            return new lucky_shot { prizeId = LuckyShotPrizes, secs_until_next_free_lucky_shot = Math.Max(0, secs), already_won = new List<int>(LuckyShotWon) };
        }

        public override string ToString()
        {
            return Data.user_id + " " + Data.display_name + (FacebookId != null ? " facebook " + FacebookId : " guest")
                + ", " + Coins + " coins, " + Chests + " chests" + string.Concat(Perks.Select(p => ", perk " + p.Key + ": " + p.Value));
        }
    }
}

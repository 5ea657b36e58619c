/* The game's wire messages: the session, pings and the user's own data. */
using System.Collections.Generic;
using ProtoBuf;

namespace golf
{
    /// <summary>
    /// ping and pang both keep their id in field 1; ping also carries the player's round-trip time.
    /// </summary>
    [ProtoContract]
    public class ping
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public float player_rtt;
    }

    [ProtoContract]
    public class pang
    {
        [ProtoMember(1)] public int id;
    }

    [ProtoContract]
    public class create_session
    {
        /// <summary>
        /// GUEST is 0, so a create_session without field 1 reads as a guest session.
        /// </summary>
        public enum realm_enum
        {
            GUEST = 0,
            FACEBOOK
        }

        [ProtoMember(1)] public realm_enum realm;
        [ProtoMember(2)] public string token;
        [ProtoMember(3)] public string facebook_id;
    }

    [ProtoContract]
    public class session_state
    {
        /// <summary>
        /// OnSessionState stores this string in PlayerData.Id.
        /// </summary>
        [ProtoMember(1)] public string user_id;
        /// <summary>
        /// OnSessionState passes this number to ConfigurationManager.OnSessionStateReceived.
        /// </summary>
        [ProtoMember(2)] public int latest_configuration;
        /// <summary>
        /// The same type as the lucky-shot update response; OnSessionState passes it to
        /// LuckyShotManager, and it is null when the field is absent.
        /// </summary>
        [ProtoMember(3)] public lucky_shot lucky_shot;
    }

    [ProtoContract]
    public class user_info_result
    {
        public enum result_enum
        {
            SUCCESS = 0,
            FAILURE
        }

        /// <summary>
        /// SUCCESS is 0, so a result without field 1 reads as a success.
        /// </summary>
        [ProtoMember(1)] public result_enum result;
        [ProtoMember(2)] public user_data user_data;
    }

    [ProtoContract]
    public class user_data
    {
        [ProtoMember(1)] public string user_id;
        [ProtoMember(2)] public string display_name;
        [ProtoMember(3)] public string country_code;
        [ProtoMember(4)] public int level;
        [ProtoMember(5)] public int total_winnings;
        [ProtoMember(6)] public int win_streak;
        [ProtoMember(7)] public int best_win_streak;
        [ProtoMember(8)] public int games_played;
        [ProtoMember(9)] public int games_won;
        [ProtoMember(10)] public int best_rank_global;
        [ProtoMember(11)] public int best_rank_country;
        [ProtoMember(12)] public int holes_in_one;
        [ProtoMember(13)] public equipped_items equipped_items;
        /// <summary>
        /// Empty rather than null when no achievements are sent.
        /// </summary>
        [ProtoMember(14)] public List<int> latest_achievements = new List<int>();
    }

    [ProtoContract]
    public class equipped_items
    {
        [ProtoMember(1)] public List<int> ball_items = new List<int>();
        [ProtoMember(2)] public List<int> clubs = new List<int>();
    }

    [ProtoContract]
    public class friend_info
    {
        [ProtoMember(1)] public string user_id;
        [ProtoMember(2)] public string display_name;
        [ProtoMember(3)] public string facebook_id;
    }

    /// <summary>
    /// Has no fields, so the leaderboard response carries only its presence.
    /// </summary>
    [ProtoContract]
    public class leaderboard
    {
    }

    [ProtoContract]
    public class collect_free_bonus_request
    {
        /// <summary>
        /// This nested game_type_enum and the one in free_bonus are separate types with the same
        /// values, so assigning one to the other needs a cast.
        /// </summary>
        public enum game_type_enum
        {
            COINS = 0,
            CHEST
        }

        [ProtoMember(1)] public game_type_enum type;
    }

    [ProtoContract]
    public class collect_free_bonus_result
    {
        [ProtoMember(1)] public free_bonus next_bonus;
    }

    [ProtoContract]
    public class free_bonus
    {
        public enum game_type_enum
        {
            COINS = 0,
            CHEST
        }

        [ProtoMember(1)] public game_type_enum type;
        [ProtoMember(2)] public int amount;
        /// <summary>
        /// A count of seconds until the next bonus can be collected.
        /// </summary>
        [ProtoMember(3)] public int secs_until_available;
    }

    [ProtoContract]
    public class consume_perk_request
    {
        /// <summary>
        /// A uint, so it travels as an unsigned varint.
        /// </summary>
        [ProtoMember(1)] public uint perk_id;
    }
}

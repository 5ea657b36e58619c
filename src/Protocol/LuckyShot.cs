/* The game's wire messages: the lucky-shot minigame. */
using System.Collections.Generic;
using ProtoBuf;

namespace golf
{
    [ProtoContract]
    public class lucky_shot
    {
        [ProtoMember(1)] public int holeId;
        [ProtoMember(2)] public int prizeId;
        [ProtoMember(3)] public int spawnPointId;
        [ProtoMember(4)] public int secs_until_next_free_lucky_shot;
        /// <summary>
        /// Initialized so that a message without this field still yields an empty list rather than
        /// null; protobuf-net adds received items to it.
        /// </summary>
        [ProtoMember(5)] public List<int> already_won = new List<int>();
        [ProtoMember(6)] public vector3 light_direction;
    }

    [ProtoContract]
    public class minigame_result
    {
        [ProtoMember(1)] public int result;
    }

    [ProtoContract]
    public class user_info_update
    {
        /// <summary>
        /// Coins is 0, so an update without field 1 reads as Coins.
        /// </summary>
        public enum type_enum
        {
            Coins = 0,
            Cash,
            ProgBag,
            ProgGoldenBag
        }

        [ProtoMember(1)] public type_enum type;
        [ProtoMember(2)] public int product_id;
        [ProtoMember(3)] public int delta_amount;
    }

    [ProtoContract]
    public class minigame_response
    {
        public enum result_enum
        {
            Success = 0,
            Failure
        }

        /// <summary>
        /// Success is 0, the default value, so a response with no result field reads as Success.
        /// </summary>
        [ProtoMember(1)] public result_enum result;
        [ProtoMember(2)] public user_info_update prize;
        [ProtoMember(3)] public uint timed_bag_id;
        /// <summary>
        /// An empty list, not null, when nothing was won.
        /// </summary>
        [ProtoMember(4)] public List<int> items_won = new List<int>();
    }
}

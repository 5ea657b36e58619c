/* The game's wire message: the envelope of every request, response and push, both ways. */
using System.Collections.Generic;
using ProtoBuf;

namespace golf
{
    /// <summary>
    /// Every message travels as this one envelope. type says which payload field is filled, and a
    /// handler reads only that one; for example, SESSION_STATE comes with session_state_data.
    /// </summary>
    [ProtoContract]
    public class req
    {
        /// <summary>
        /// The values 0 to 31 follow declaration order and are what goes on the wire, so inserting
        /// a kind would shift every later value. Handlers register by these values.
        /// </summary>
        public enum type_enum
        {
            PING = 0,
            PANG_UDP_RESPONSE,
            CREATE_SESSION,
            SESSION_STATE,
            GET_USER_INFO_REQUEST,
            GET_USER_INFO_RESPONSE,
            GET_FRIENDS_REQUEST,
            GET_FRIENDS_RESPONSE,
            GET_LEADERBOARD_REQUEST,
            GET_LEADERBOARD_RESPONSE,
            COLLECT_FREE_BONUS_REQUEST,
            COLLECT_FREE_BONUS_RESPONSE,
            CONSUME_PERK_REQUEST,
            CONSUME_PERK_RESPONSE,
            GIFT_ACTION_REQUEST,
            GIFT_ACTION_RESPONSE,
            MATCH_REQUEST_RECEIVED,
            MATCH_REQUEST_DECLINED,
            USER_JOINED_MATCH_QUEUE,
            LEAVE_GAME_QUEUE_REQUEST,
            GAME_STARTING,
            FIELD_READY,
            SHOT_TAKEN,
            STOP_MOVING,
            HOLE_COMPLETED,
            NEXT_HOLE,
            MINIMIZE_GAME,
            LUCKY_SHOT_UPDATE_REQUEST,
            LUCKY_SHOT_UPDATE_RESPONSE,
            MINIGAME_REQUEST,
            MINIGAME_RESULT,
            MINIGAME_RESPONSE
        }

        /// <summary>
        /// PING is 0, so a message without field 1 also reads as PING.
        /// </summary>
        [ProtoMember(1)] public type_enum type;
        [ProtoMember(2)] public ping ping_data;
        [ProtoMember(3)] public float rtt_data;
        [ProtoMember(4)] public pang pang_data;
        [ProtoMember(5)] public create_session create_session_data;
        [ProtoMember(6)] public session_state session_state_data;
        /// <summary>
        /// A bare string, not a sub-message, is the whole payload of a user info request.
        /// </summary>
        [ProtoMember(7)] public string user_info_request_data;
        [ProtoMember(8)] public user_info_result user_info_response_data;
        /// <summary>
        /// A repeated field inside the envelope, initialized so a message without friends yields an
        /// empty list; protobuf-net adds received items to it.
        /// </summary>
        [ProtoMember(9)] public List<friend_info> get_friend_response_data = new List<friend_info>();
        [ProtoMember(10)] public leaderboard get_leaderboard_response_data;
        [ProtoMember(11)] public collect_free_bonus_request collect_free_bonus_request_data;
        [ProtoMember(12)] public collect_free_bonus_result collect_free_bonus_response_data;
        [ProtoMember(13)] public consume_perk_request consume_perk_request_data;
        [ProtoMember(14)] public gift_action gift_action_request_data;
        [ProtoMember(15)] public gift_action_result gift_action_response_data;
        /// <summary>
        /// Some types, such as FIELD_READY, carry no payload and leave every field here at its
        /// default.
        /// </summary>
        [ProtoMember(16)] public match_request match_request_data;
        [ProtoMember(17)] public users_joined users_joined_data;
        [ProtoMember(18)] public game_starting game_starting_data;
        [ProtoMember(19)] public shot_taken shot_taken_data;
        [ProtoMember(20)] public stop_moving stop_moving_data;
        [ProtoMember(21)] public hole_completed hole_completed_data;
        [ProtoMember(22)] public next_hole next_hole_data;
        [ProtoMember(23)] public minimize_game minimize_game_data;
        [ProtoMember(24)] public lucky_shot lucky_shot_update_response_data;
        [ProtoMember(25)] public minigame_result minigame_result_data;
        [ProtoMember(26)] public minigame_response minigame_response_data;
    }
}

/* The game's wire messages: gifts between friends. */
using ProtoBuf;

namespace golf
{
    /// <summary>
    /// Sent as a varint with values 0 to 3 in declaration order, so reordering changes what the
    /// other side reads.
    /// </summary>
    public enum gift_action_type
    {
        SEND_GIFT = 0,
        SEND_GIFT_REQUEST,
        CONSUME_GIFT,
        CONSUME_GIFT_REQUEST
    }

    [ProtoContract]
    public class gifting_exchange_party
    {
        [ProtoMember(1)] public string user_id;
        [ProtoMember(2)] public string display_name;
    }

    /// <summary>
    /// The ProtoMember numbers 1 to 5 identify the fields on the wire and must stay as they are; a
    /// null reference field is left out.
    /// </summary>
    [ProtoContract]
    public class gift_action
    {
        [ProtoMember(1)] public gift_action_type type;
        [ProtoMember(2)] public string object_id;
        [ProtoMember(3)] public int amount;
        [ProtoMember(4)] public string fb_request_id;
        [ProtoMember(5)] public gifting_exchange_party other_party;
    }

    [ProtoContract]
    public class gift_action_result
    {
        [ProtoMember(1)] public gift_action_type type;
    }
}

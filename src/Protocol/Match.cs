/* The game's wire messages: matchmaking and the match. */
using System.Collections.Generic;
using ProtoBuf;

namespace golf
{
    /// <summary>
    /// Has no fields; a non-null instance is still written, as an empty field 16 of req.
    /// </summary>
    [ProtoContract]
    public class match_request
    {
    }

    [ProtoContract]
    public class users_joined
    {
        /// <summary>
        /// Empty rather than null when the message lists no users.
        /// </summary>
        [ProtoMember(1)] public List<string> users_queue = new List<string>();
    }

    /// <summary>
    /// Doubles on the wire; OnShotTaken narrows them to float for Unity's Vector3.
    /// </summary>
    [ProtoContract]
    public class vector3
    {
        [ProtoMember(1)] public double x;
        [ProtoMember(2)] public double y;
        [ProtoMember(3)] public double z;
    }

    [ProtoContract]
    public class game_metadata
    {
        [ProtoMember(1)] public int tier_id;
        [ProtoMember(2)] public string room_pid;
    }

    [ProtoContract]
    public class golf_player
    {
        [ProtoMember(1)] public uint id;
        [ProtoMember(2)] public string user_id;
        [ProtoMember(3)] public string display_name;
        [ProtoMember(4)] public int start_position;
        [ProtoMember(5)] public equipped_items equipped_items;
    }

    [ProtoContract]
    public class game_starting
    {
        [ProtoMember(1)] public uint match_id;
        [ProtoMember(2)] public uint player_match_id;
        [ProtoMember(3)] public game_metadata game_metadata;
        [ProtoMember(4)] public vector3 light_direction;
        /// <summary>
        /// Each entry carries its own id, user_id, start position and equipped items; the list is
        /// empty, not null, without players.
        /// </summary>
        [ProtoMember(5)] public List<golf_player> players = new List<golf_player>();
        [ProtoMember(6)] public int sudden_death_time;
        [ProtoMember(7)] public int environment;
        [ProtoMember(8)] public List<int> holes_sequence = new List<int>();
    }

    [ProtoContract]
    public class shot_taken
    {
        /// <summary>
        /// Holds the shooter's id, not the match's: OnShotTaken sends playerMatchId here and
        /// compares it with ClientID on receipt.
        /// </summary>
        [ProtoMember(1)] public uint match_id;
        [ProtoMember(2)] public vector3 position;
        [ProtoMember(3)] public vector3 velocity;
    }

    [ProtoContract]
    public class stop_moving
    {
        /// <summary>
        /// Unlike in shot_taken, the player id and the position are strings: the id is parsed as a
        /// uint, and the position is "x_y_z" text that OnStopMoving splits.
        /// </summary>
        [ProtoMember(1)] public string player_id;
        [ProtoMember(2)] public string position;
    }

    [ProtoContract]
    public class rank_entry
    {
        [ProtoMember(1)] public uint match_id;
        [ProtoMember(2)] public int points;
        [ProtoMember(3)] public int position;
    }

    [ProtoContract]
    public class hole_completed
    {
        [ProtoMember(1)] public uint match_id;
        [ProtoMember(2)] public uint hole_id;
        /// <summary>
        /// A bool defaults to false, so a message without field 3 does not start sudden death.
        /// </summary>
        [ProtoMember(3)] public bool start_sudden_death;
        [ProtoMember(4)] public List<rank_entry> rank = new List<rank_entry>();
    }

    [ProtoContract]
    public class next_hole
    {
        [ProtoMember(1)] public uint match_id;
        [ProtoMember(2)] public List<rank_entry> rank = new List<rank_entry>();
    }

    [ProtoContract]
    public class minimize_game
    {
        [ProtoMember(1)] public uint match_id;
        /// <summary>
        /// pause reads as false when field 2 is absent.
        /// </summary>
        [ProtoMember(2)] public bool pause;
    }
}

namespace golf.ownership_info
{
    /// <summary>
    /// Declared in the nested namespace golf.ownership_info, so code inside golf names it as
    /// ownership_info.level_type.
    /// </summary>
    public enum level_type
    {
        BEGINNER = 0,
        PRO
    }
}

/*
 * Checks that a game_starting message inside the req envelope survives protobuf-net serialization
 * with a Base128 length prefix, the framing ProfileTests also uses on its TCP socket. Nested
 * vectors, repeated lists and player items must come back intact, and an unset sub-message must
 * come back null.
 */
using System.IO;
using golf;
using ProtoBuf;
using Xunit;

public class ProtocolTests
{
    private static req RoundTrip(req message)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            Serializer.SerializeWithLengthPrefix(stream, message, PrefixStyle.Base128);
            // Rewinds to the start; otherwise the read would begin at the end of what was just
            // written.
            stream.Position = 0;
            return Serializer.DeserializeWithLengthPrefix<req>(stream, PrefixStyle.Base128);
        }
    }

    [Fact]
    public void GameStartingCrossesTheWireInTheEnvelope()
    {
        game_starting starting = new game_starting { player_match_id = 2, light_direction = new vector3 { x = 1, y = -2, z = 3 } };
        starting.holes_sequence.Add(7);
        golf_player opponent = new golf_player { id = 3, display_name = "Rival", start_position = 1, equipped_items = new equipped_items() };
        opponent.equipped_items.ball_items.Add(12);
        starting.players.Add(opponent);

        req received = RoundTrip(new req { type = req.type_enum.GAME_STARTING, game_starting_data = starting });

        Assert.Equal(req.type_enum.GAME_STARTING, received.type);
        Assert.Equal(3.0, received.game_starting_data.light_direction.z);
        Assert.Equal(new[] { 7 }, received.game_starting_data.holes_sequence);
        Assert.Equal("Rival", received.game_starting_data.players[0].display_name);
        Assert.Equal(new[] { 12 }, received.game_starting_data.players[0].equipped_items.ball_items);
        // Only the sub-message that was set comes back; the others stay null.
        Assert.Null(received.hole_completed_data);
    }
}

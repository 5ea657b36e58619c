// Stands in for the game's server: a match in memory, its players (real clients or players that the
// server simulates) and their points.
using System.Collections.Generic;
using System.Linq;
using golf;

namespace GameServer
{
    public partial class Server
    {
        private class Player
        {
            public Match Match;
            public Client Client;
            public golf_player Data;
            public int Points;
            public bool Done;
        }

        private class Match
        {
            public uint Id;
            public int Environment;
            public List<int> Holes;
            public int Hole;
            public readonly List<Player> Players = new List<Player>();

            public int HoleId
            {
                get { return Holes[Hole]; }
            }

            /// <param name="client">The player's game; null for a player that the server simulates.</param>
            public Player Add(Client client, uint id, string userId, string displayName, equipped_items items)
            {
                Player player = new Player { Match = this, Client = client };
                player.Data = new golf_player { id = id, user_id = userId, display_name = displayName, start_position = Players.Count + 1, equipped_items = items };
                Players.Add(player);
                if (client != null)
                {
                    client.Player = player;
                }
                return player;
            }

            /// <summary>The games of the match other than the given one.</summary>
            public IEnumerable<Client> Others(Client client)
            {
                return Players.Where(p => p.Client != null && p.Client != client).Select(p => p.Client);
            }

            /// <summary>Most points first; equal points keep the start order.</summary>
            public List<rank_entry> Rank()
            {
                return Players.OrderByDescending(p => p.Points).Select((p, i) => new rank_entry { match_id = p.Data.id, points = p.Points, position = i + 1 }).ToList();
            }
        }
    }
}

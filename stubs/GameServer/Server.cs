// Stands in for the game's server: answers the game's TCP requests (length-prefixed protobuf req frames)
// from its own state kept in memory, answers UDP pings, relays a match's shots, moves and pauses, and takes
// console commands (pushes, and acting for the players it simulates). Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using golf;
using ProtoBuf;

namespace GameServer
{
    public partial class Server
    {
        private const byte UdpPing = 11;
        private const byte UdpMove = 73;
        private const int SuddenDeathSeconds = 30;
        private static readonly vector3 LightDirection = new vector3 { x = -0.5, y = -1, z = 0.5 };
        private const string Help = "commands: users | start USERID[,USERID...] OPPONENTS | move PLAYERID X Y Z [VX VY VZ] | shot PLAYERID X Y Z VX VY VZ"
            + " | hole PLAYERID | request USERID | decline USERID | queue USERID | facebook FACEBOOKID | gift USERID FRIENDID | giftrequest USERID FRIENDID | gifts USERID";

        private class Client
        {
            public int Id;
            public TcpClient Tcp;
            public User User;
            public int PingId;
            public IPEndPoint Udp;
            public Player Player;
        }

        private readonly int tcpPort;
        private readonly int udpPort;
        private readonly string configurations;
        private readonly Dictionary<req.type_enum, Func<Client, req, req>> handlers;
        private readonly object gate = new object();
        private readonly List<User> users = new List<User>();
        private readonly List<Client> clients = new List<Client>();
        private readonly List<Match> matches = new List<Match>();
        private readonly List<User> queue = new List<User>();
        private TcpListener listener;
        private UdpClient udp;
        private volatile bool stopped;
        private int lastClientId;
        private uint lastMatchId;
        private uint lastPlayerId;
        private int lastPacketId;

        /// <param name="assetsPath">The game's Assets folder; by default the one found upward from the program or the current folder.</param>
        public Server(int tcpPort = 7777, int udpPort = 7778, string assetsPath = null)
        {
            this.tcpPort = tcpPort;
            this.udpPort = udpPort;
            configurations = Path.Combine(assetsPath ?? FindAssets(), "Configurations");
            handlers = new Dictionary<req.type_enum, Func<Client, req, req>>
            {
                { req.type_enum.PING, Ping },
                { req.type_enum.CREATE_SESSION, CreateSession },
                { req.type_enum.GET_USER_INFO_REQUEST, GetUserInfo },
                { req.type_enum.LEAVE_GAME_QUEUE_REQUEST, LeaveGameQueue },
                { req.type_enum.FIELD_READY, FieldReady },
                { req.type_enum.SHOT_TAKEN, ShotTaken },
                { req.type_enum.STOP_MOVING, StopMoving },
                { req.type_enum.HOLE_COMPLETED, HoleCompleted },
                { req.type_enum.MINIMIZE_GAME, MinimizeGame },
                { req.type_enum.LUCKY_SHOT_UPDATE_REQUEST, LuckyShotUpdate },
                { req.type_enum.MINIGAME_REQUEST, LuckyShotTaken },
                { req.type_enum.MINIGAME_RESULT, LuckyShotResult },
                { req.type_enum.GET_FRIENDS_REQUEST, GetFriends },
                { req.type_enum.GIFT_ACTION_REQUEST, GiftAction },
                { req.type_enum.GET_LEADERBOARD_REQUEST, GetLeaderboard },
                { req.type_enum.COLLECT_FREE_BONUS_REQUEST, CollectFreeBonus },
                { req.type_enum.CONSUME_PERK_REQUEST, ConsumePerk },
            };
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(ReadUdp) { IsBackground = true }.Start();
            Log("listening on 127.0.0.1, TCP " + tcpPort + ", UDP " + udpPort + ", configuration in " + configurations);
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
            udp.Close();
            lock (gate)
            {
                clients.ForEach(c => c.Tcp.Close());
            }
            Log("stopped");
        }

        /// <summary>Runs one console command and gives its answer.</summary>
        public string Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            lock (gate)
            {
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case "users":
                            return users.Count == 0 ? "no users" : string.Join(Environment.NewLine, users);
                        case "start":
                            return StartMatch(words[1].Split(','), int.Parse(words[2]));
                        case "move":
                            return ActFor(uint.Parse(words[1]), p => RelayMove(MovePacket(p, Floats(words, 2, 6)), null));
                        case "shot":
                            return ActFor(uint.Parse(words[1]), p => Relay(p.Client, p.Match, Shot(p, Floats(words, 2, 6))));
                        case "hole":
                            return ActFor(uint.Parse(words[1]), p => CompleteHole(p));
                        case "request":
                            return Push(words[1], new req { type = req.type_enum.MATCH_REQUEST_RECEIVED, match_request_data = new match_request() });
                        case "decline":
                            return Push(words[1], new req { type = req.type_enum.MATCH_REQUEST_DECLINED });
                        case "queue":
                            return Queue(words[1]);
                        case "facebook":
                        case "gift":
                        case "giftrequest":
                        case "gifts":
                            return GiftCommand(words);
                    }
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
                {
                }
                return Help;
            }
        }

        /// <summary>Starts a match for the games of the given users and as many players simulated by the server.</summary>
        private string StartMatch(string[] userIds, int opponents)
        {
            List<Client> games = userIds.Select(ClientOf).ToList();
            if (games.Contains(null))
            {
                return "no session for one of the users " + string.Join(",", userIds);
            }
            int environment = Ids(Sheet("environments"), r => true)[0];
            Match match = new Match { Id = ++lastMatchId, Environment = environment, Holes = Ids(Sheet("holes"), r => r.GetProperty("environmentId").GetInt32() == environment) };
            games.ForEach(c => match.Add(c, ++lastPlayerId, c.User.Data.user_id, c.User.Data.display_name, c.User.Data.equipped_items));
            equipped_items items = DefaultItems();
            for (int i = 0; i < opponents; i++)
            {
                uint id = ++lastPlayerId;
                match.Add(null, id, "opponent" + id, "Opponent" + id, items);
            }
            matches.Add(match);
            foreach (Client game in games)
            {
                Log(game, "<- GAME_STARTING match " + match.Id + ", player " + game.Player.Data.id);
                Send(game, new req
                {
                    type = req.type_enum.GAME_STARTING,
                    game_starting_data = new game_starting
                    {
                        match_id = match.Id, player_match_id = game.Player.Data.id, game_metadata = new game_metadata(), light_direction = LightDirection,
                        players = match.Players.Select(p => p.Data).ToList(), sudden_death_time = SuddenDeathSeconds, environment = match.Environment, holes_sequence = new List<int>(match.Holes)
                    }
                });
            }
            return "match " + match.Id + ", environment " + match.Environment + ", holes " + string.Join(",", match.Holes) + ", players: "
                + string.Join(", ", match.Players.Select(p => p.Data.id + " " + p.Data.display_name + (p.Client == null ? " (simulated)" : "")));
        }

        /// <summary>Runs an action for a player of a running match.</summary>
        private string ActFor(uint playerId, Action<Player> action)
        {
            Player player = FindPlayer(playerId);
            if (player == null)
            {
                return "no player " + playerId + " in a running match";
            }
            action(player);
            return "done";
        }

        private byte[] MovePacket(Player player, float[] values)
        {
            return new[] { UdpMove }.Concat(BitConverter.GetBytes(++lastPacketId)).Concat(BitConverter.GetBytes(player.Data.id)).Concat(values.SelectMany(BitConverter.GetBytes)).ToArray();
        }

        private static req Shot(Player player, float[] values)
        {
            vector3 position = new vector3 { x = values[0], y = values[1], z = values[2] };
            vector3 velocity = new vector3 { x = values[3], y = values[4], z = values[5] };
            return new req { type = req.type_enum.SHOT_TAKEN, shot_taken_data = new shot_taken { match_id = player.Data.id, position = position, velocity = velocity } };
        }

        /// <summary>The numbers from the given word on, with zeros for those left out.</summary>
        private static float[] Floats(string[] words, int from, int count)
        {
            return Enumerable.Range(from, count).Select(i => i < words.Length ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0f).ToArray();
        }

        private string Push(string userId, req message)
        {
            Client client = ClientOf(userId);
            if (client == null)
            {
                return "no session for user " + userId;
            }
            Log(client, "<- " + message.type);
            Send(client, message);
            return "sent";
        }

        /// <summary>Puts the user in the match queue and tells every queued user who is in it.</summary>
        private string Queue(string userId)
        {
            User user = users.Find(u => u.Data.user_id == userId);
            if (user == null)
            {
                return "no user " + userId;
            }
            if (!queue.Contains(user))
            {
                queue.Add(user);
            }
            users_joined joined = new users_joined { users_queue = queue.Select(u => u.Data.display_name).ToList() };
            queue.Select(u => ClientOf(u.Data.user_id)).Where(c => c != null).ToList().ForEach(c =>
            {
                Log(c, "<- USER_JOINED_MATCH_QUEUE " + string.Join(" ", joined.users_queue));
                Send(c, new req { type = req.type_enum.USER_JOINED_MATCH_QUEUE, users_joined_data = joined });
            });
            return "queue: " + string.Join(" ", joined.users_queue);
        }

        private req Ping(Client client, req request)
        {
            client.PingId = request.ping_data.id;
            return new req { type = req.type_enum.PANG_UDP_RESPONSE, pang_data = new pang { id = request.ping_data.id } };
        }

        private req CreateSession(Client client, req request)
        {
            create_session login = request.create_session_data;
            bool facebook = login.realm == create_session.realm_enum.FACEBOOK;
            lock (gate)
            {
                User user = facebook ? users.Find(u => u.FacebookId == login.facebook_id) : null;
                if (user == null)
                {
                    string id = (users.Count + 1).ToString();
                    user = new User(id, (facebook ? "Player" : "Guest_") + id, facebook ? login.facebook_id : null, DailyFreeLuckyShotPrizes());
                    user.Data.equipped_items = DefaultItems();
                    users.Add(user);
                }
                client.User = user;
                Log(client, "CREATE_SESSION " + login.realm + " -> SESSION_STATE, user " + user);
                return new req
                {
                    type = req.type_enum.SESSION_STATE,
                    session_state_data = new session_state { user_id = user.Data.user_id, latest_configuration = LatestConfiguration(), lucky_shot = user.LuckyShot() }
                };
            }
        }

        private req GetUserInfo(Client client, req request)
        {
            User user;
            lock (gate)
            {
                user = users.Find(u => u.Data.user_id == request.user_info_request_data);
            }
            user_info_result result = new user_info_result { result = user != null ? user_info_result.result_enum.SUCCESS : user_info_result.result_enum.FAILURE, user_data = user?.Data };
            Log(client, "GET_USER_INFO_REQUEST " + request.user_info_request_data + " -> " + result.result);
            return new req { type = req.type_enum.GET_USER_INFO_RESPONSE, user_info_response_data = result };
        }

        private req LeaveGameQueue(Client client, req request)
        {
            lock (gate)
            {
                Log(client, "LEAVE_GAME_QUEUE_REQUEST -> " + (queue.Remove(client.User) ? "out of the queue" : "was not queued"));
            }
            return new req { type = req.type_enum.LEAVE_GAME_QUEUE_REQUEST };
        }

        private req FieldReady(Client client, req request)
        {
            Log(client, "FIELD_READY" + (client.Player != null ? ", player " + client.Player.Data.id + " of match " + client.Player.Match.Id : ""));
            return null;
        }

        private req ShotTaken(Client client, req request)
        {
            Log(client, "SHOT_TAKEN player " + request.shot_taken_data.match_id);
            return Relay(client, client.Player?.Match, request);
        }

        private req StopMoving(Client client, req request)
        {
            Log(client, "STOP_MOVING player " + request.stop_moving_data.player_id + " at " + request.stop_moving_data.position);
            return Relay(client, client.Player?.Match, request);
        }

        private req MinimizeGame(Client client, req request)
        {
            Log(client, "MINIMIZE_GAME pause " + request.minimize_game_data.pause);
            return Relay(client, client.Player?.Match, request);
        }

        private req HoleCompleted(Client client, req request)
        {
            lock (gate)
            {
                Player player = FindPlayer(request.hole_completed_data.match_id);
                Log(client, "HOLE_COMPLETED player " + request.hole_completed_data.match_id + " hole " + request.hole_completed_data.hole_id + (player == null ? ": in no match" : ""));
                if (player != null)
                {
                    CompleteHole(player);
                }
            }
            return null;
        }

        /// <summary>Passes a message to the match's other games; nothing goes back to the sender.</summary>
        private req Relay(Client sender, Match match, req message)
        {
            lock (gate)
            {
                foreach (Client other in match?.Others(sender) ?? Enumerable.Empty<Client>())
                {
                    Log(other, "<- " + message.type);
                    Send(other, message);
                }
            }
            return null;
        }

        /// <summary>
        /// The player is done with the match's hole: the first to finish gets a point for each player of
        /// the match, the next one less, and so on. The first finisher starts sudden death for the others;
        /// the hole is over once everyone is done or sudden death has run out.
        /// </summary>
        private void CompleteHole(Player player)
        {
            Match match = player.Match;
            if (player.Done)
            {
                return;
            }
            bool first = !match.Players.Any(p => p.Done);
            player.Points += match.Players.Count(p => !p.Done);
            player.Done = true;
            bool open = match.Players.Any(p => !p.Done);
            hole_completed completed = new hole_completed { match_id = player.Data.id, hole_id = (uint)match.HoleId, start_sudden_death = first && open, rank = match.Rank() };
            foreach (Client game in match.Others(null))
            {
                Log(game, "<- HOLE_COMPLETED player " + player.Data.id + ", " + player.Points + " points" + (completed.start_sudden_death ? ", sudden death" : ""));
                Send(game, new req { type = req.type_enum.HOLE_COMPLETED, hole_completed_data = completed });
            }
            if (!open)
            {
                NextHole(match);
            }
            else if (first)
            {
                int hole = match.Hole;
                Task.Delay(SuddenDeathSeconds * 1000).ContinueWith(t =>
                {
                    lock (gate)
                    {
                        if (matches.Contains(match) && match.Hole == hole)
                        {
                            Log("match " + match.Id + ": sudden death over");
                            NextHole(match);
                        }
                    }
                });
            }
        }

        /// <summary>Moves the match to its next hole; after the last one the match is over.</summary>
        private void NextHole(Match match)
        {
            List<rank_entry> rank = match.Rank();
            match.Players.ForEach(p => p.Done = false);
            match.Hole++;
            foreach (Player player in match.Players.Where(p => p.Client != null))
            {
                Log(player.Client, "<- NEXT_HOLE player " + player.Data.id);
                Send(player.Client, new req { type = req.type_enum.NEXT_HOLE, next_hole_data = new next_hole { match_id = player.Data.id, rank = rank } });
            }
            if (match.Hole == match.Holes.Count)
            {
                matches.Remove(match);
                match.Players.Where(p => p.Client != null && p.Client.Player == p).ToList().ForEach(p => p.Client.Player = null);
                Log("match " + match.Id + " over");
            }
        }

        private Player FindPlayer(uint id)
        {
            return matches.SelectMany(m => m.Players).FirstOrDefault(p => p.Data.id == id);
        }

        private Client ClientOf(string userId)
        {
            return clients.Find(c => c.User != null && c.User.Data.user_id == userId);
        }

        /// <summary>The default items: the customization items tagged as a default, and the first club of each terrain.</summary>
        private equipped_items DefaultItems()
        {
            List<int> clubs = Sheet("clubs").EnumerateArray().GroupBy(r => r.GetProperty("terrain").GetString()).Select(g => int.Parse(g.First().GetProperty("id").ToString())).ToList();
            return new equipped_items { ball_items = Ids(Sheet("customizationItems"), r => r.GetProperty("tag").GetString().EndsWith("_default")), clubs = clubs };
        }

        private int LatestConfiguration()
        {
            return int.Parse(File.ReadAllText(Path.Combine(configurations, "latest.txt")));
        }

        /// <summary>The lucky-shot prize set tagged daily_free, in the configuration version the game is told to use.</summary>
        private int DailyFreeLuckyShotPrizes()
        {
            return Ids(Sheet("luckyShotPrizes"), r => r.GetProperty("tag").GetString().ToLower() == "daily_free")[0];
        }

        /// <summary>A sheet of GameConfiguration.json, in the configuration version the game is told to use.</summary>
        private JsonElement Sheet(string name)
        {
            string version = Path.Combine(configurations, LatestConfiguration().ToString());
            string file = Path.Combine(Directory.Exists(version) ? version : configurations, "GameConfiguration.json");
            using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
            {
                return json.RootElement.GetProperty("gameConfig").GetProperty(name).Clone();
            }
        }

        private static List<int> Ids(JsonElement sheet, Func<JsonElement, bool> where)
        {
            return sheet.EnumerateArray().Where(where).Select(r => int.Parse(r.GetProperty("id").ToString())).ToList();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    Client client = new Client { Tcp = listener.AcceptTcpClient() };
                    lock (gate)
                    {
                        client.Id = ++lastClientId;
                        clients.Add(client);
                    }
                    Log(client, "connected");
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e)
            {
                if (!stopped)
                {
                    Log("no more connections: " + e.Message);
                }
            }
        }

        /// <summary>Reads one client's frames and answers each in order.</summary>
        private void Serve(Client client)
        {
            try
            {
                req request;
                while ((request = Serializer.DeserializeWithLengthPrefix<req>(client.Tcp.GetStream(), PrefixStyle.Base128)) != null)
                {
                    Func<Client, req, req> handler;
                    req answer;
                    if (!handlers.TryGetValue(request.type, out handler))
                    {
                        Log(client, request.type + " not handled");
                    }
                    else if ((answer = handler(client, request)) != null)
                    {
                        Send(client, answer);
                    }
                }
            }
            catch (Exception e)
            {
                if (!stopped)
                {
                    Log(client, e.Message);
                }
            }
            lock (gate)
            {
                clients.Remove(client);
            }
            client.Tcp.Close();
            Log(client, "disconnected");
        }

        /// <summary>Sends a message to a game; a game that has gone is logged, not the sender's fault.</summary>
        private void Send(Client client, req message)
        {
            try
            {
                lock (client)
                {
                    Serializer.SerializeWithLengthPrefix(client.Tcp.GetStream(), message, PrefixStyle.Base128);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException)
            {
                Log(client, "not sent: " + e.Message);
            }
        }

        private void ReadUdp()
        {
            IPEndPoint from = null;
            while (!stopped)
            {
                try
                {
                    byte[] packet = udp.Receive(ref from);
                    lock (gate)
                    {
                        if (packet[0] == UdpPing)
                        {
                            udp.Send(packet, packet.Length, from);
                            LearnUdp(from, BitConverter.ToInt32(packet, 1));
                        }
                        else if (packet[0] == UdpMove)
                        {
                            RelayMove(packet, from);
                        }
                        else
                        {
                            Log("UDP packet of type " + packet[0] + " from " + from + " not handled");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!stopped)
                    {
                        Log("UDP: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// A UDP ping carries only its id, the same id as the TCP ping that the game sent just before it: an
        /// endpoint not known yet belongs to the one game without an endpoint whose last TCP ping has that id.
        /// </summary>
        private void LearnUdp(IPEndPoint from, int pingId)
        {
            List<Client> games = clients.FindAll(c => c.Udp == null && c.PingId == pingId);
            if (games.Count == 1 && !clients.Any(c => from.Equals(c.Udp)))
            {
                games[0].Udp = from;
                Log(games[0], "UDP from " + from);
            }
        }

        /// <summary>Relays a move to the UDP endpoints of the match's other games; the sender is known by its match id.</summary>
        private void RelayMove(byte[] packet, IPEndPoint from)
        {
            Player sender = FindPlayer(BitConverter.ToUInt32(packet, 5));
            if (sender == null)
            {
                Log("UDP move of player " + BitConverter.ToUInt32(packet, 5) + ", in no match");
                return;
            }
            if (sender.Client != null && from != null)
            {
                sender.Client.Udp = from;
            }
            foreach (Client other in sender.Match.Others(sender.Client).Where(c => c.Udp != null))
            {
                Log(other, "<- UDP move of player " + sender.Data.id);
                udp.Send(packet, packet.Length, other.Udp);
            }
        }

        private static string FindAssets()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
                    {
                        return Path.Combine(dir.FullName, "Assets");
                    }
                }
            }
            return null;
        }

        private static void Log(string text)
        {
            Console.WriteLine("[server] " + text);
        }

        private static void Log(Client client, string text)
        {
            Log("client " + client.Id + ": " + text);
        }
    }
}

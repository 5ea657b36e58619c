// Stands in for the game's server: answers the game's TCP requests (length-prefixed protobuf req frames)
// from its own state kept in memory, answers UDP pings, and takes console commands. Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using golf;
using ProtoBuf;

namespace GameServer
{
    public class Server
    {
        private const byte UdpPing = 11;

        private class Client
        {
            public int Id;
            public TcpClient Tcp;
            public User User;
        }

        private readonly int tcpPort;
        private readonly int udpPort;
        private readonly string configurations;
        private readonly Dictionary<req.type_enum, Func<Client, req, req>> handlers;
        private readonly object gate = new object();
        private readonly List<User> users = new List<User>();
        private readonly List<Client> clients = new List<Client>();
        private TcpListener listener;
        private UdpClient udp;
        private volatile bool stopped;
        private int lastClientId;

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
                switch (words.FirstOrDefault())
                {
                    case "users":
                        return users.Count == 0 ? "no users" : string.Join(Environment.NewLine, users);
                    default:
                        return "commands: users";
                }
            }
        }

        private req Ping(Client client, req request)
        {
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
                    user = new User(id, (facebook ? "Player" : "Guest") + id, facebook ? login.facebook_id : null, DailyFreeLuckyShotPrizes());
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

        private int LatestConfiguration()
        {
            return int.Parse(File.ReadAllText(Path.Combine(configurations, "latest.txt")));
        }

        /// <summary>The lucky-shot prize set tagged daily_free, in the configuration version the game is told to use.</summary>
        private int DailyFreeLuckyShotPrizes()
        {
            string version = Path.Combine(configurations, LatestConfiguration().ToString());
            string file = Path.Combine(Directory.Exists(version) ? version : configurations, "GameConfiguration.json");
            using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement row = json.RootElement.GetProperty("gameConfig").GetProperty("luckyShotPrizes").EnumerateArray().First(r => r.GetProperty("tag").GetString().ToLower() == "daily_free");
                return int.Parse(row.GetProperty("id").ToString());
            }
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
                    if (handlers.TryGetValue(request.type, out handler))
                    {
                        Send(client, handler(client, request));
                    }
                    else
                    {
                        Log(client, request.type + " not handled");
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

        private void Send(Client client, req message)
        {
            lock (client)
            {
                Serializer.SerializeWithLengthPrefix(client.Tcp.GetStream(), message, PrefixStyle.Base128);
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
                    if (packet[0] == UdpPing)
                    {
                        udp.Send(packet, packet.Length, from);
                    }
                    else
                    {
                        Log("UDP packet of type " + packet[0] + " from " + from + " not handled");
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

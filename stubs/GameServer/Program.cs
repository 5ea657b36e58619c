// Stands in for the game's server: the console program. Arguments: the TCP port, then the UDP port;
// then one command a line on stdin until it closes.
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 7777, args.Length > 1 ? int.Parse(args[1]) : 7778);
            server.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(server.Command(line));
            }
            server.Stop();
        }
    }
}

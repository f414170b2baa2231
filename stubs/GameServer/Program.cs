// Stand-in for the game server's process: parses --port and --seed, starts the server and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            int seed = Environment.TickCount;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[i + 1]);
                }
            }
            Server.Start(port, seed);
            Console.WriteLine("Game server listening on http://127.0.0.1:" + port + "/ (seed " + seed + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// Stand-in for the game's own server (which cannot be had): the console entry.
// Starts the server on 127.0.0.1 with the port from the first argument or GAME_SERVER_PORT
// (default 8085) and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 8085;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
            {
                Console.Error.WriteLine("Bad port: " + setting);
                return 2;
            }

            Server server = new Server();
            string url = server.Start(port);
            Console.WriteLine("Game server stand-in listening on " + url);

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}

// Stand-in for the game server: starts GameServer as its own program (dotnet run --project stubs/Server).
using System;
using System.Threading;

namespace Quatatia.Server
{
    /// <summary>
    /// Arguments: [--port N | N] [--data FILE]; the port may also come from QUATATIA_SERVER_PORT.
    /// Runs until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFile = GameServer.DefaultDataFile;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    dataFile = args[i + 1];
                }
            }

            var server = new GameServer(GameServer.ReadPort(args), dataFile);
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.BaseUrl + " (data: " + dataFile + "); Ctrl+C stops it.");

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}

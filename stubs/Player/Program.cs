// The host's part (Unity's player): starts the server stand-in, then the game from Bootstrap, and prints the log.
using System;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using Quatatia.Server;
using UnityEngine;

namespace Quatatia.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new GameServer(GameServer.ReadPort(args), GameServer.DefaultDataFile);
            server.Start();
            Application.logMessageReceived += (text, stackTrace, type) => Console.WriteLine("[" + type + "] " + text);
            try
            {
                Host.CreateScene();
                var bus = ServiceLocator.Instance.GetService<IMessageBus>();
                bool allInitialized = false, loadingScreenHidden = false;
                bus.Subscribe<AllInitializedMessage>(m => allInitialized = true);
                bus.Subscribe<LoadingScreenHiddenMessage>(m => loadingScreenHidden = true);
                var started = Host.RunUntil(() => allInitialized && loadingScreenHidden, TimeSpan.FromSeconds(120));
                Console.WriteLine(started ? "Game started." : "Game did not start.");
                return started ? 0 : 1;
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

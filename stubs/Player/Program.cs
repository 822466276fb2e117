// The host's part (Unity's player): starts the server stand-in, then the game from Bootstrap, plays the new user who
// presses the start button of the loading screen, and prints what arrived.
using System;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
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
            int errors = 0;
            Application.logMessageReceived += (text, stackTrace, type) =>
            {
                if (type != LogType.Log && type != LogType.Warning)
                {
                    errors++;
                }
            };
            try
            {
                var bootstrap = Host.CreateScene();
                Console.WriteLine("[Host] Bootstrap awake, services registered and loaded");
                var bus = ServiceLocator.Instance.GetService<IMessageBus>();
                bool allInitialized = false, loadingScreenHidden = false;
                int initialized = 0;
                bus.Subscribe<GameVersionValidatedMessage>(m => Console.WriteLine("[Host] game version valid: " + m.VersionValid));
                bus.Subscribe<UserLoggedInMessage>(m => Console.WriteLine("[Host] user logged in"));
                bus.Subscribe<InitializedMessage>(m =>
                {
                    initialized++;
                    Console.WriteLine("[Host] initialized: " + m.InitializedObject.GetType().FullName);
                });
                bus.Subscribe<CompleteParkHandledMessage>(m => Console.WriteLine("[Host] park loaded"));
                bus.Subscribe<AllInitializedMessage>(m =>
                {
                    Console.WriteLine("[Host] all initialized (" + initialized + " services)");
                    allInitialized = true;
                });
                bus.Subscribe<LoadingScreenHiddenMessage>(m =>
                {
                    Console.WriteLine("[Host] loading screen hidden");
                    loadingScreenHidden = true;
                });
                var loadingScreen = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
                var started = Host.RunUntil(() =>
                {
                    // After the intro the loading screen waits for the player to press its button.
                    if (loadingScreen.SkipButton.gameObject.activeInHierarchy)
                    {
                        Console.WriteLine("[Host] the player presses the loading screen's button");
                        Host.Click(loadingScreen.SkipButton);
                    }
                    return allInitialized && loadingScreenHidden;
                }, TimeSpan.FromSeconds(120));
                Console.WriteLine(started ? "Game started." : "Game did not start.");
                PrintSummary(errors);
                return started && errors == 0 ? 0 : 1;
            }
            finally
            {
                server.Stop();
            }
        }

        // What arrived, read through the game's own managers.
        private static void PrintSummary(int errors)
        {
            var locator = ServiceLocator.Instance;
            var user = locator.GetService<IUserManager>().User as GetUserResponse;
            var own = locator.GetService<IInstanceManager>().Own;
            var park = own != null ? own.ParkManager.ParkData : null;
            var warehouse = locator.GetService<IProductManager>().GetWarehouse();
            Console.WriteLine("User: " + (user != null ? user.Id + " (" + user.Username + ")" : "none"));
            Console.WriteLine("Buildings: " + (park != null ? park.Buildings.Count : 0)
                + " (spawned: " + (own != null ? own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Count() : 0) + ")");
            Console.WriteLine("Employees: " + locator.GetService<IEmployeeManager>().GetEmployees().Count());
            Console.WriteLine("Warehouse products: " + (warehouse != null ? warehouse.Products.Count() : 0)
                + " (items: " + (warehouse != null ? warehouse.Products.Sum(p => p.Count) : 0) + ")");
            Console.WriteLine("Errors and exceptions logged: " + errors);
        }
    }
}

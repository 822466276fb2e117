// The host's part (Unity's player): starts the server stand-in, then the game from Bootstrap, plays the new user who
// presses the start button of the loading screen, and prints what arrived.
using System;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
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
                var started = Host.StartGame(TimeSpan.FromSeconds(120), Console.WriteLine, args.Contains("--console"));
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

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Commands;
using Quatatia.Player;
using Quatatia.Server;
using UnityEngine;
using Xunit;

// The started game and the tests that build their own services share static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quatatia.Tests.Support
{
    [CollectionDefinition(Name)]
    public class StartedGameCollection : ICollectionFixture<StartedGame>
    {
        public const string Name = "Started game";
    }

    // The game started once, as the player host starts it, against the server stand-in on the port the
    // config resource names; the jobs' tests then play it.
    public sealed class StartedGame : IDisposable
    {
        public readonly GameServer Server;
        public readonly bool Started;
        public readonly List<string> Log = new List<string>();

        public StartedGame() : this(null)
        {
        }

        // A start-level test's own game: the server's data as the test changes it before the start.
        internal StartedGame(Action<GameState> prepare)
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "Quatatia.Tests", Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += OnLog;
            Server = new GameServer(GameServer.ReadPort(null), GameServer.DefaultDataFile);
            prepare?.Invoke(Server.State);
            Server.Start();
            Started = Host.StartGame(TimeSpan.FromSeconds(60), Log.Add);
        }

        public T Get<T>()
        {
            return ServiceLocator.Instance.GetService<T>();
        }

        // The module of that type of the user's park's first entity that has one it picks, or null.
        public T Module<T>(Func<T, bool> which) where T : class
        {
            return Get<IInstanceManager>().Own.EntityManager.GetEntities().Select(e => e.GetModule<T>()).FirstOrDefault(m => m != null && which(m));
        }

        // Runs frames, giving the network time between them, until the condition holds; a time-out or an
        // exception reports what the game logged last.
        public void RunUntil(Func<bool> condition)
        {
            bool done;
            try { done = Host.RunUntil(condition, TimeSpan.FromSeconds(300)); } catch (Exception e) { throw new Exception(RecentLog(), e); }
            Assert.True(done, "timed out\n" + RecentLog());
        }

        // Plays on at long frames (a slow machine's; the game's clock takes a third of a second a frame at most) until
        // the condition holds.
        public void RunUntil(Func<bool> condition, float frameTime)
        {
            var usual = Engine.FrameTime;
            Engine.FrameTime = frameTime;
            try
            {
                RunUntil(condition);
            }
            finally
            {
                Engine.FrameTime = usual;
            }
        }

        // Plays on (a second a frame) until the park's next simulation step has gone out and its answer is back.
        public void PlayOneSimulationStep()
        {
            var bus = Get<GalsaNia.Core.Messages.IMessageBus>();
            var answered = false;
            var answer = bus.Subscribe<GalsaNia.Quatatia.Park.Simulation.ParkBackendSimulationMessage>(m => answered = true);
            try
            {
                RunUntil(() => answered, 1f);
            }
            finally
            {
                bus.Unsubscribe(answer);
            }
        }

        private string RecentLog()
        {
            return string.Join("\n", Log.Skip(Math.Max(0, Log.Count - 60)));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Server.Stop();
            Engine.Reset();
            ServiceLocator.Instance = null;
            // The commands' statics and the store set up for this game (its listener is this game's payment module)
            // end with the player.
            foreach (var field in new[] { typeof(AbstractCommand), typeof(global::Alvario.Modules.Payment.PaymentModule) }
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic)))
            {
                field.SetValue(null, null);
            }
        }

        private void OnLog(string text, string stackTrace, LogType type)
        {
            Log.Add("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
        }
    }
}

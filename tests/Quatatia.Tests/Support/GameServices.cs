/*
 * Builds a fresh service locator for each test, wired the way the game's bootstrap wires it,
 * optionally with a GameServer on a free local port. The constructor resets static state, points
 * the config's remote endpoint at the server and installs the locator as ServiceLocator.Instance.
 * It also hooks activation so that every service the locator creates is configured, given the
 * updater and registered for initialization. Tests then fetch services with Get and drive frames
 * with RunUntil, and Dispose undoes the static state.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GalsaNia.Core.Application;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Scripts;
using Quatatia.Server;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Support
{
    // Tests that touch static state (ServiceLocator.Instance, Engine, RemoteServices.Converter,
    // AbstractCommand's cached services) run one after the other.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class StaticState
    {
        /// <summary>
        /// Tests join this collection by name; DisableParallelization keeps it from running beside
        /// any other collection.
        /// </summary>
        public const string Name = "Static state";
    }

    // The services wired as Bootstrap.Create wires them, with the server stand-in on a free port
    // when asked for; the Bootstrap object's part is played by a bare object.
    public sealed class GameServices : IDisposable
    {
        /// <summary>
        /// Lets services start and stop coroutines on the host object by forwarding to
        /// MonoBehaviour's own methods.
        /// </summary>
        private class CoroutineHost : MonoBehaviour, ICoroutineStarter
        {
            void ICoroutineStarter.StartCoroutine(IEnumerator coroutine) { StartCoroutine(coroutine); }
            void ICoroutineStarter.StopCoroutine(IEnumerator coroutine) { StopCoroutine(coroutine); }
        }

        public readonly ServiceManager Locator = new ServiceManager();
        public readonly GameServer Server;
        private readonly ServiceConfig _config = new ServiceConfig();
        /// <summary>
        /// Set once the manifest loaders are registered, so a second LoadManifest does not register
        /// them again.
        /// </summary>
        private bool _manifestLoaders;

        public GameServices(bool withServer = false)
        {
            // Resetting first keeps anything of an earlier test's engine or cached command
            // services from reaching the new locator.
            Engine.Reset();
            ForgetCommandServices();
            if (withServer)
            {
                Server = new GameServer(FreePort(), GameServer.DefaultDataFile);
                Server.Start();
            }

            // Without a server the endpoint is empty; with one it is the server's base URL plus
            // the RPC path.
            _config.LoadConfig("<config><remote><endpoint>" + (Server != null ? Server.BaseUrl + "/jsonrpc.php" : "") + "</endpoint></remote></config>");
            ServiceLocator.Instance = Locator;
            // Runs for every object the locator creates, so the IUpdater and IInitializer it asks
            // for come from this same locator.
            Locator.Activated += obj =>
            {
                var configurable = obj as IConfigurable;
                if (configurable != null) configurable.Configure(_config);
                var updatable = obj as IUpdatable;
                if (updatable != null) updatable.SetUpdater(Locator.GetService<IUpdater>());
                var initializable = obj as IInitializable;
                if (initializable != null) Locator.GetService<IInitializer>().RegisterInitializable(initializable);
            };

            var host = new GameObject("Bootstrap");
            Locator.RegisterInstance<IWebMessageQueue>("WebMessageQueue", host.AddComponent<UniWebMessageQueue>());
            Locator.RegisterInstance<ICoroutineStarter>(host.AddComponent<CoroutineHost>());
            var levels = host.AddComponent<LevelLoader>();
            levels.Root = new GameObject("Levels").transform;
            Locator.RegisterInstance<ILevelLoader>("LevelLoader", levels);
            _config.ConfigureServiceLocator(Locator);
        }

        public T Get<T>()
        {
            return Locator.GetService<T>();
        }

        // Hands the manifest to the loaders Bootstrap registers.
        public void LoadManifest(string xml)
        {
            if (!_manifestLoaders)
            {
                _config.RegisterManifestLoaders(Locator);
                _manifestLoaders = true;
            }
            Get<GalsaNia.Core.Resources.IManifestLoader>().LoadManifest(xml);
        }

        // Runs frames, giving the network time between them, until the condition holds.
        public void RunUntil(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                // The ten-second cap turns a call that never answers into a failed test instead of
                // a hang.
                Assert.True(DateTime.UtcNow < end, "timed out");
                Engine.Frame();
                // The sleep hands time to the network between frames.
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            if (Server != null) Server.Stop();
            Engine.Reset();
            ForgetCommandServices();
            ServiceLocator.Instance = null;
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read and then released for the
            // server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Commands cache the services of the first locator in static fields.
        private static void ForgetCommandServices()
        {
            // Clearing every non-public static field of AbstractCommand makes commands look their
            // services up again in the current locator.
            foreach (var field in typeof(AbstractCommand).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                field.SetValue(null, null);
            }
        }
    }
}

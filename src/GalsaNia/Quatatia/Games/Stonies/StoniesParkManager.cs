/*
 * Loads and rebuilds the player's park scene from server responses, spreading the work over frames
 * with coroutines. A complete-park response first goes through the base handler. Then every
 * unlocked extension level is loaded, park objects are spawned package by package and employees
 * are created and placed. Messages announce progress before the loading screen is hidden. A park
 * extension unlocks the area in the path network, records the extension, loads its level and
 * spawns its objects the same way, while SpawnObjects limits how long spawning blocks a single
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts;
using GalsaNia.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Games.Stonies{
    public class StoniesParkManager : CachedParkManager
    {
        
        /// <summary>
        /// Seconds of real time that spawning may run before yielding a frame, here 50
        /// milliseconds.
        /// </summary>
        private const float MAX_BLOCKING_TIME = 0.05f;
        /// <summary>
        /// Static, so it is shared across all instances; SpawnObjects resets it on every call.
        /// </summary>
        private static float _lastFrameTime;
        private ICoroutineStarter _coroutineStarter;
        private ILevelLoader _levelLoader;
        
        public StoniesParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService,
            IEntityManager entityManager, IUserManager userManager, PathNetwork pathNetwork, ICoroutineStarter coroutineStarter, ILevelLoader levelLoader) 
            : base(factory, messageBus, parkService, entityManager, userManager, pathNetwork)
        {
            _coroutineStarter = coroutineStarter;
            _levelLoader = levelLoader;
        }

        public override int PriorityNum{
            get{
                return 3;
            }
        }

        public override void ExtendPark(ExtendParkResponse response)
        {
            var inst = ServiceLocator.Instance.GetService<IInstanceManager>().Current;

            // inform the network first, so the building gets right paths
            inst.PathNetwork.AreaUnlocked(response.ExtensionId);
            
            // Recorded so that later LoadLevels calls also load this extension.
            ParkData.UnlockedExtensions.Add(response.ExtensionId);
            _coroutineStarter.StartCoroutine(HandleParkExtensionCoroutine(response));
        }

        private IEnumerator HandleParkExtensionCoroutine(ExtendParkResponse response)
        {
            // Pumps the loader's enumerator by hand and re-yields each value, so waits it yields
            // still pause this coroutine.
            var loadCoroutine = _levelLoader.Load(response.ExtensionId);
            while (loadCoroutine.MoveNext())
                yield return loadCoroutine.Current;

            var manager = ServiceLocator.Instance.GetService<IFactoryManager>();

            var parkObjects = response.GetAllObjectsPackageWise().ToArray();
            foreach (var each in parkObjects)
            {
                foreach (var p in SpawnObjects(each, manager))
                {
                    yield return p;
                }
            }

            // Published only after every object of the extension has been spawned.
            _bus.Publish(new ParkExtendedMessage(this, ParkData, new MongoId(response.ExtensionId)));
            yield return new WaitForEndOfFrame();
        }
        
        public override IEnumerator LoadLevels()
        {
            // Clear runs before the levels are loaded in the order they appear in
            // UnlockedExtensions.
            _levelLoader.Clear();
            // load levels
            foreach (var level in ParkData.UnlockedExtensions)
            {
                var loadCoroutine = _levelLoader.Load(level);
                while (loadCoroutine.MoveNext())
                    yield return loadCoroutine.Current;
                // GameObject.Find looks up an active scene object named like the level id and
                // returns null if there is none.
                _bus.Publish(new LevelLoadedMessage(this, GameObject.Find(level)));
            }

        }

        protected override void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
        {
            // The base handler runs inside the coroutine, so the level loading and spawning after
            // it happen in sequence once it has run.
            _coroutineStarter.StartCoroutine(HandleCompleteParkCoroutine(response, callback));
        }

        private IEnumerator HandleCompleteParkCoroutine(GetCompleteParkOfUserResponse response, Action callback)
        {
            
            base.HandleCompletePark(response, callback);
            // Waits one frame after the base handler before loading levels.
            yield return null;
            Logger.Log("HandleCompleteParkCallback time1: " + Time.realtimeSinceStartup + " " + Time.frameCount,
                LogLevel.Info);

            var loadLevelCoroutine = LoadLevels();
            while (loadLevelCoroutine.MoveNext())
                yield return loadLevelCoroutine.Current;

            Logger.Log("HandleCompleteParkCallback time2: " + Time.realtimeSinceStartup + " " + Time.frameCount,
                LogLevel.Info);

            #region spawn park objects

            var manager = ServiceLocator.Instance.GetService<IFactoryManager>();

            // spawn the objects in exactly the same fashion they are sent from the server
            var parkObjects = response.park.GetAllObjectsPackageWise().ToArray();
            foreach (var each in parkObjects)
            {
                foreach (var p in SpawnObjects(each, manager))
                    yield return p;
            }

            Logger.Log("HandleCompleteParkCallback time3: " + Time.realtimeSinceStartup + " " + Time.frameCount,
                LogLevel.Info);

            #endregion

            #region employees

			foreach (var employee in response.park.Employees)
			{
			    // Each employee's gender, lowercased, is passed in along with the path network.
			    // The new worker is registered before MoveWorker receives its data provider.
			    var factory = manager.GetWorkerFactory();
				var go = factory.CreateEntity(employee.Gender.ToString().ToLower(), _pathNetwork, employee);
                _entityManager.AddEntity(go);
                factory.MoveWorker(go.GetModule<EmployeeDataProvider>());
            }

            #endregion

            Logger.Log("HandleCompleteParkCallback time4: " + Time.realtimeSinceStartup + " " + Time.frameCount, LogLevel.Info);

            _bus.Publish(new ParkMessage(this, ParkData));
            // The callback runs after ParkMessage, but one frame before CompleteParkHandledMessage
            // and the loading-screen message.
            if(callback != null) callback();

            yield return new WaitForEndOfFrame();
            Logger.Log("HandleCompleteParkCallback time5: " + Time.realtimeSinceStartup + " " + Time.frameCount,
                LogLevel.Info);

            _bus.Publish(new CompleteParkHandledMessage(this));
            _bus.Publish(new HideLoadingScreenMessage(this));

            yield return null;
        }


        // ReSharper disable once PossibleMultipleEnumeration
        private IEnumerable SpawnObjects(IEnumerable<VOParkObject> parkObjects, IFactoryManager manager)
		{

            // frame block stuff
            int count = 0;

            _lastFrameTime = Time.realtimeSinceStartup;
            Logger.ResetTime();
            foreach (var o in parkObjects)
            {
				// Budget example: if each object takes 20 ms, the elapsed time before the fourth
				// object is 60 ms, which is above 50 ms, so the loop yields a frame and restarts
				// the clock.
				if (Time.realtimeSinceStartup - _lastFrameTime > MAX_BLOCKING_TIME )
				{
					_lastFrameTime = Time.realtimeSinceStartup;
					yield return new WaitForEndOfFrame();
				}

                // Each entity is added to this manager's entity manager as soon as it is created.
                _entityManager.AddEntity(manager.CreateEntity(o));
                count++;
            }
			Logger.TimeLog("spawnObjects " + parkObjects.GetType() + " count: " + count);

		    // A final null yield follows every batch, so each package costs at least one more
		    // frame.
		    yield return null;
        }
    }
}

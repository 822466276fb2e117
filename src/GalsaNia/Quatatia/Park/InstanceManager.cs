/*
 * Keeps the own-park instance for its whole lifetime and at most one friend instance, and tracks
 * which one is current. Park switches arrive as bus messages. _switching makes both handlers
 * ignore requests while a switch is running, and it is cleared only when the switch's asynchronous
 * work ends. The own instance is created in the constructor with a StoniesParkManager and an
 * EntityManager, while friend instances get a FriendParkManager and a SilentEntityManager. A
 * loaded level supplies the FocusAndSpawnComponent whose focus cell is published at the start of
 * each switch.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Services;
using System.Collections;
using UnityEngine;
using GalsaNia.Core.Util;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Modules.Extension;
namespace GalsaNia.Quatatia.Park
{
    class InstanceManager : IInstanceManager, IInitializable
    {
        readonly IMessageBus _messageBus;
        readonly IGameEntityFactory _factory;
        readonly ParkService _parkService;
        readonly IUserManager _userManager;
        readonly ICoroutineStarter _coroutineStarter;
        readonly ILevelLoader _levelLoader;

        /// <summary>
        /// Cleared at the end of ReturnToPark or inside the friend park's Initialize callback. If
        /// that work never completes, every later switch request is ignored.
        /// </summary>
        bool _switching;

        readonly Instance _own;
        Instance _friend;
        Instance _current;

		private FocusAndSpawnComponent _focusAndSpawnComponent;

        public InstanceManager
        (
			IMessageBus messageBus, 
            IGameEntityFactory factory,
            ParkService parkService,
  			IUserManager userManager,
            ICoroutineStarter coroutineStarter,
            ILevelLoader levelLoader
		)
        {
            _messageBus = messageBus;
            _factory = factory;
            _parkService = parkService;
            _userManager = userManager;
            _coroutineStarter = coroutineStarter;
            _levelLoader = levelLoader;

            // Must run before _current is assigned. The "-1" user id has no effect for the own
            // park, because only FriendParkManager receives a user id.
            _own = CreateInstance(messageBus, factory, parkService, userManager, "-1");

            _current = _own;

            messageBus.Subscribe<SwitchToFriendParkMessage>(OnSwitchToFriendPark);
            messageBus.Subscribe<SwitchToOwnParkMessage>(OnSwitchToOwnPark);
            messageBus.Subscribe<LevelLoadedMessage>(OnLevelLoadedMessage);
        }

        public InitPriority Priority
        {
            get
            {
                return InitPriority.InitPriorityNone;
            }
        }

        public virtual void InitPhase(InitPriority phase)
        {
        }

        public int PriorityNum
        {
            get
            {
                return 4;
            }
        }

	    public bool Switching
	    {
		    get
		    {
			    return _switching;
		    }
        }

        /// <summary>
        /// Only a level that contains a FocusAndSpawnComponent replaces the stored one; otherwise
        /// the previous component is kept.
        /// </summary>
        private void OnLevelLoadedMessage(LevelLoadedMessage msg)
        {
            var component = msg.Level.GetComponentInChildren<FocusAndSpawnComponent>();
            if(component != null)
            {
                _focusAndSpawnComponent = component;
                _messageBus.Publish<FocusMessage>(new FocusMessage(component.FocusCell, this));
            }
        }

        private Instance CreateInstance
        (
            IMessageBus messageBus,
            IGameEntityFactory factory, 
			ParkService parkService,
			IUserManager userManager,
			string userId)
        {
            // The first call, made from the constructor while _own is still null, builds the own
            // park, and every later call builds a friend park. This depends on the constructor's
            // order.
            bool isOwn = _own == null;

			IEntityManager entityManager;
			if (isOwn)
			{
				entityManager = new EntityManager(messageBus);
			}
			else
			{
				entityManager = new SilentEntityManager(messageBus);
			}

			PathNetwork pathNetwork = new PathNetwork();

			IParkManager parkManager = isOwn 
				? (IParkManager) new StoniesParkManager(factory, messageBus, parkService, entityManager, userManager, pathNetwork, _coroutineStarter, _levelLoader)
				: (IParkManager) new FriendParkManager(factory, messageBus, parkService, entityManager, userManager, userId, pathNetwork, _coroutineStarter, _levelLoader);

            Instance instance = new Instance(entityManager, parkManager, pathNetwork, isOwn);

            return instance;
        }

        void OnSwitchToOwnPark(SwitchToOwnParkMessage m)
        {
            if (_switching)
            {
                return;
            }

            _switching = true;

            _messageBus.Publish<FocusMessage>(new FocusMessage(GetFocusCell(), this));

			Instance oldFriend = _friend;

			_current = _own;
			_friend = null;

			Resources.UnloadUnusedAssets();

			// The extension manager is pointed at the own park's data before subscribers hear
			// about the switch.
			ServiceLocator.Instance.GetService<IExtensionManager>().SetPark(_current.ParkManager.ParkData);

			// Subscribers get the old friend instance before it is disposed; it is null if no
			// friend park was open, and then nothing is disposed.
			_messageBus.Publish(new ParkSwitchedMessage(oldFriend, _own, this, true));
			if (oldFriend != null)
			{
				oldFriend.Dispose();
			}

			// Das Switchen zurück soll erst stattfinden, wenn der Wechsel abgeschlossen ist.
			// Disposen ausserhalb des sackgassenartigen Codes.
			ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(ReturnToPark(m.Callback));
        }

        /// <summary>
        /// Steps through LoadLevels inside a coroutine and yields each value, so the switch counts
        /// as finished only once the own park's levels are loaded. Only then are _switching
        /// cleared, the callback run and the friends window shown.
        /// </summary>
        private IEnumerator ReturnToPark(Action callback)
        {
            var op = _own.ParkManager.LoadLevels();

            while (op.MoveNext())
            {
                yield return op.Current;
            }

            _switching = false;
            if (callback != null)
            {
                callback();
            }

			_messageBus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
		}

        void OnSwitchToFriendPark(SwitchToFriendParkMessage m)
        {
            if (_switching)
            {
                return;
            }

            _switching = true;

            _messageBus.Publish<FocusMessage>(new FocusMessage(GetFocusCell(), this));

            // Each visit creates a new friend instance; an earlier friend instance is replaced
            // here and disposed.
            Instance newFriend = CreateInstance(_messageBus, _factory, _parkService, _userManager, m.UserId);

            Instance previousFriend = _friend;
            _friend = newFriend;
            _current = _friend;
            if (previousFriend != null)
            {
                previousFriend.Dispose();
            }

			// Pins are hidden before the friend park starts loading.
			_messageBus.Publish<HideAllPinsMessage>(new HideAllPinsMessage(this));
            // The switch completes only in this callback. Subscribers are told the old instance is
            // the own park and IsOwn is false, and _friend is read when the callback runs.
            newFriend.ParkManager.Initialize(() =>
            {
				Resources.UnloadUnusedAssets();
                _messageBus.Publish(new ParkSwitchedMessage(_own, _friend, this, false));
                _switching = false;
                if (m.Callback != null)
                {
                    m.Callback();
                }
            });
        }

        /// <summary>
        /// Dereferences the component stored by OnLevelLoadedMessage, so a switch before a level
        /// with a FocusAndSpawnComponent has loaded throws NullReferenceException.
        /// </summary>
        private Cell GetFocusCell()
        {
			return _focusAndSpawnComponent.FocusCell;
        }

        public Instance Own
        {
            get
            {
                return _own;
            }
        }

        public Instance Friend
        {
            get
            {
                return _friend;
            }
        }

        public Instance Current
        {
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// Reference comparison: true only while the own instance is current.
        /// </summary>
        public bool IsOwn
        {
            get
            {
                return _current == _own;
            }
        }

        /// <summary>
        /// Reflects only the own park; friend parks are initialized during a switch, not here.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return _own.ParkManager.IsInitialized;
            }
        }

        public void Initialize()
        {
            _own.ParkManager.Initialize();
        }

        public void DeInitialize()
        {
            _own.ParkManager.DeInitialize();
        }

        public FocusAndSpawnComponent FocusAndSpawnComponent
        {
            get
            {
                return _focusAndSpawnComponent;
            }
        }
    }
}

/*
 * Owns the player's tutorials for a session. When user data arrives, it builds tutorials through
 * TutorialFactory, limited to the user's to-do list, and subscribes to their finish and step
 * events. Initialization requests tutorial rewards when tutorials exist and counts as done after
 * the answer or an error; a later park-loaded message activates every tutorial and announces them.
 * A finishing tutorial leaves the to-do list, runs its fulfilled actions through executers
 * registered per action type, and is finished with its matching reward. User data must arrive
 * before InitializeSelf, or no rewards are requested.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Commands;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialManager : InitializableService, ITutorialManager, ITutorialActionExecuter
    {
        #region Fields

        private TutorialFactory _factory;
        private TutorialService _service;
        private IEnumerable<ITutorial> _tutorials;
        /// <summary>
        /// One executer per action type; the manager registers itself for ShowHint.
        /// </summary>
        private Dictionary<FulfilledActionType, ITutorialActionExecuter> _actionExecuters;
        private IUserManager _userManager;
        /// <summary>
        /// Names of tutorials still to do, taken from user data. Finishing a tutorial removes its
        /// name, so IsTutorialFinished is true for any name not listed.
        /// </summary>
        private List<string> _tutorialsToDo;
        /// <summary>
        /// Stays null until rewards load, and GetTutorialReward returns null meanwhile.
        /// </summary>
        private List<VOTutorialReward> _rewards;

        #endregion

        public TutorialManager(IMessageBus bus, TutorialFactory factory, TutorialService service, IUserManager userManager)
            : base(bus)
        {
            _factory = factory;
            _service = service;
            _userManager = userManager;
            _actionExecuters = new Dictionary<FulfilledActionType, ITutorialActionExecuter>();
            RegisterActionExecuter(this, FulfilledActionType.ShowHint);

            // Subscribed in the constructor, so tutorials are built whenever user data arrives,
            // independent of initialization.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        #region ITutorialManager

        public bool TutorialsInitialized { get; private set; }

        public bool InTutorial
        {
            // False before user data has built the tutorials and while none is active.
            get { return _tutorials != null && _tutorials.Any() && _tutorials.Any(each => each.IsActive); }
        }

        public string NameOfLastTutorial
        {
            // Last() throws when no tutorial was built, and the getter also fails before user data
            // arrives, while the list is still null.
            get { return _tutorials.Last().Name; }
        }

        #endregion

        public override int PriorityNum
        {
            get { return 2; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        /// <summary>
        /// Detaches the event handlers and empties each tutorial's steps before dropping both
        /// lists, then removes the reward callbacks added in InitializeSelf; the park-loaded
        /// subscription was registered for cleanup there.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            if (_tutorials != null)
            {
                foreach (var tutorial in _tutorials)
                {
                    tutorial.OnFinish -= OnTutorialFinish;
                    tutorial.OnStepFulfilled -= OnTutorialStepFulfilled;
                    tutorial.SetTutorialSteps(new List<TutorialStep>());
                }
            }

            _tutorials = null;
            _tutorialsToDo = null;
            _bus.Publish(new ClearInteractableEntitiesMessage(this));
            _service.getTutorialRewards.OnComplete -= getTutorialRewards_OnComplete;
            _service.getTutorialRewards.OnError -= OnError;
        }

        protected override void InitializeSelf()
        {

            AddSubscribtionForCleanup(_bus.Subscribe<CompleteParkHandledMessage>(OnParkLoaded));
            _service.getTutorialRewards.OnComplete += getTutorialRewards_OnComplete;
            _service.getTutorialRewards.OnError += OnError;

            // Initialization finishes only after rewards arrive when there are tutorials; with
            // none it finishes at once. A failed request also finishes it, without rewards.
            if (_tutorials != null && _tutorials.Count() > 0)
            {
                _service.GetTutorialRewards();
            }
            else
            {
                IsInitializedSelf = true;
            }
        }


        /// <summary>
        /// Handles ShowHint only. It takes the first param named hash, passes its value through
        /// Loca.Get to get the hint text, and shows the hint under the fixed id
        /// tutorial_finished_hint. Without a hash param the text is empty; other action types do
        /// nothing.
        /// </summary>
        public void ExecuteAction(TutorialFulfilledAction action)
        {
            var name = action.Type;

            if (name == FulfilledActionType.ShowHint)
            {
                string hintTextHashFinished = string.Empty;

                foreach (var param in action.Params)
                {
                    if (param.GetAttribute("name", string.Empty) == "hash")
                    {
                        hintTextHashFinished = Loca.Get(param.GetAttribute("value", string.Empty));
                        break;
                    }
                }

                var config = new HintConfig("tutorial_finished_hint", 
                                            hintTextHashFinished, 	
                                            string.Empty,
                                            false, HintPriority.TutorialFinished, 
                                            10);

                _bus.Publish(new ShowHintMessage(this, config));

            }
        }

        /// <summary>
        /// Throws for an action type that already has an executer, since the dictionary rejects
        /// duplicate keys; ShowHint must be deregistered from the manager before another executer
        /// can take it.
        /// </summary>
        public void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            _actionExecuters.Add(action, executer);
        }

        /// <summary>
        /// Removes the entry only when it belongs to the given executer, so one executer cannot
        /// remove another's registration.
        /// </summary>
        public void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            if (_actionExecuters.ContainsKey(action) && _actionExecuters[action] == executer)
            {
                _actionExecuters.Remove(action);
            }
        }

        /// <summary>
        /// Returns the first active tutorial in build order, or null; throws while the tutorial
        /// list is still null.
        /// </summary>
        public ITutorial GetActiveTutorial()
        {
            return _tutorials.FirstOrDefault(each => each.IsActive);
        }

        public bool IsTutorialFinished(string tutorialId) {
            return !_tutorialsToDo.Contains(tutorialId);
        }

        /// <summary>
        /// Finishes every unfulfilled tutorial directly, with its reward and the command's last
        /// flag set to false, and drops it from the to-do list. Unlike OnTutorialFinish, it runs no
        /// fulfilled actions and publishes no refresh.
        /// </summary>
        public void FinishAllTutorials() {
            foreach (var tut in _tutorials) {
                if (!tut.Fulfilled) {
                    var finishCommand = new TutorialFinishedCommand(tut, GetTutorialReward(tut.Name), false);
                    finishCommand.Execute();
                    _tutorialsToDo.Remove(tut.Name);
                }
            }
        }

        /// <summary>
        /// Linear search returning the first reward whose tutorial id matches.
        /// </summary>
        private VOTutorialReward GetTutorialReward(string tutorialId)
        {
            if (_rewards == null) return null;
            foreach (VOTutorialReward r in _rewards)
            {
                if (r.TutorialId == tutorialId) return r;
            }
            return null;
        }

        #region Eventhandling

        void getTutorialRewards_OnComplete(List<VOTutorialReward> rewards)
        {
            _rewards = rewards;
            IsInitializedSelf = true;
        }

        void OnError(WebError error)
        {
            Logger.Log("[Tutorial]Loading tutorial rewards failed: " + error, LogLevel.Warning);
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Runs on each park-loaded message: activates every tutorial first, then sets the flag and
        /// publishes TutorialsInitializedMessage, so listeners find the tutorials already active.
        /// </summary>
        private void InitTutorials()
        {
            ActivateTutorials();

            TutorialsInitialized = true;
            _bus.Publish(new TutorialsInitializedMessage(this));
        }

        private void ActivateTutorials()
        {
            foreach (var tutorial in _tutorials)
            {
                tutorial.Activate();
            }
        }

        private void ExecuteFulfilledActions(IEnumerable<TutorialFulfilledAction> actions)
        {
            if (actions == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                ExecuteFulfilledAction(action);
            }
        }

        private void ExecuteFulfilledAction(TutorialFulfilledAction action)
        {
            if (_actionExecuters.ContainsKey(action.Type))
            {
                _actionExecuters[action.Type].ExecuteAction(action);
            }
            else
            {
                Logger.Log("[Tutorial]No action executer found for action '" + action.Type + "'", LogLevel.Warning);
            }
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            _tutorialsToDo = msg.UserData.TutorialsToDo;
            // A null to-do list makes the factory build every tutorial.
            _tutorials = _factory.CreateTutorials(_tutorialsToDo, this);

            foreach (var tutorial in _tutorials)
            {
                tutorial.OnFinish += OnTutorialFinish;
                tutorial.OnStepFulfilled += OnTutorialStepFulfilled;
            }
        }

        private void OnParkLoaded(CompleteParkHandledMessage msg)
        {
            Logger.Log("Tutorial OnParkLoaded", LogLevel.Info);
            InitTutorials();
        }

        /// <summary>
        /// The name leaves the to-do list first, then fulfilled actions run, then the finished
        /// command executes with the reward and true, and finally the tutorial provider is told to
        /// reload.
        /// </summary>
        private void OnTutorialFinish(object sender, TutorialEventArgs args)
        {
            _tutorialsToDo.Remove(args.Tutorial.Name);

            ExecuteFulfilledActions(args.Tutorial.FulfilledActions);

            var finishCommand = new TutorialFinishedCommand(args.Tutorial, GetTutorialReward(args.Tutorial.Name), true);
            finishCommand.Execute();

            _bus.Publish(new RefreshTutorialProviderMessage(this, "loadTutorial"));
        }

        private void OnTutorialStepFulfilled(object sender, TutorialEventArgs args)
        {
            // Only completing a step numbered 1 refreshes the tutorial provider.
            if (args.Step.Step == 1)
            {
                _bus.Publish(new RefreshTutorialProviderMessage(this, "loadTutorial"));
            }
        }

        #endregion
    }
}

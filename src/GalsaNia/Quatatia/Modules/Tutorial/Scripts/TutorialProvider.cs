/*
 * Runs the on-screen tutorial for the UI under this object. It gets the active tutorial from the
 * tutorial manager, hooks its progress and text events, and on each Refresh undoes the previous
 * step's UI state and applies the current one. For an unfinished tutorial, a refresh makes child
 * selectables and drag behaviours unusable except for the step's configured buttons, places
 * pointers, locks swipe lists and shows the step text as a hint. The recorded disabled
 * selectables, disabled behaviours, locked swipe lists and last shown step ID are what let the
 * next refresh, or DeInit, restore that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using ILocalization = GalsaNia.Quatatia.Services.ILocalization;
using Logger = GalsaNia.Core.Utils.Logger;
using Alvario.Stonies.Modules.Tutorial;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialProvider: ViewModelBehavior
    {
        private const float RefreshDelay = 0.2f;

        /// <summary>
        /// Prefab that GetPointer instantiates. It must carry a TutorialPointer component.
        /// </summary>
        public GameObject Pointer;

        /// <summary>
        /// Parent for every pointer this provider creates. HidePointer moves pointers back under it
        /// before deactivating them for reuse.
        /// </summary>
        public GameObject PointerContainer;

        /// <summary>
        /// Prefab that GetDragAndDropPointer instantiates. It must carry a DragAndDropPointer
        /// component.
        /// </summary>
        [Tooltip("EDIT: Jonas. Prefab of the DragAndDrop-Pointer")]
        public GameObject DragAndDropPointer;
        public int PointerDepth;

        private ITutorialManager _tutorialManager;

        private ITutorial _tutorial;
        /// <summary>
        /// Pool of tutorial pointers. GetPointer reuses inactive entries, and HidePointer prunes
        /// destroyed ones.
        /// </summary>
        private List<TutorialPointer> _pointerList = new List<TutorialPointer>();
        /// <summary>
        /// Drag-and-drop pointers for the current step. Each full refresh destroys all of them, so
        /// they are not kept between steps.
        /// </summary>
        private readonly List<DragAndDropPointer> _dragAndDropPointerList = new List<DragAndDropPointer>();
        private ILocalization _loca;

		// have to remember buttons since an object can become inactive and might become active again later 
		private IEnumerable<Selectable> _disabledButtons;
		/// <summary>
		/// DragObject and DropInventorySlotHandler components that DisableAll switched off.
		/// ReactivateButtons re-enables them and then sets the field to null.
		/// </summary>
		private IEnumerable<Behaviour> _disabledBehaviours;

        // we have to remember the current step since _tutorial_OnProgress will be called twice when a new step is aktivated (because the new text will be displayed as well)
        private string _currentStepID;

        /// <summary>
        /// Swipe lists that DisableSwipeBehaviour locked, with no duplicates. The entries stay in
        /// the list after EnableSwipeBehaviour unlocks them.
        /// </summary>
        private List<SwipeListConfig> _disabledSwipeables = new List<SwipeListConfig>();

        /// <summary>
        /// True only while a tutorial is loaded and is not yet fulfilled.
        /// </summary>
        public bool IsActive { get { return _tutorial != null && !_tutorial.Fulfilled; } }

        private static Camera _uiCamera;
        /// <summary>
        /// Found by name on first access and then cached in a static field shared by every
        /// provider. GameObject.Find only returns an active object.
        /// </summary>
        public static Camera UICamera
        {
            get
            {
                return _uiCamera ?? (_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>());
            }
        }

		/// <summary>
		/// registers all services for this game element
		/// needs to be implemented by each derived class
		/// </summary>
        protected override void registerServices()
        {
            base.registerServices();
			_tutorialManager = _serviceLocator.GetService<ITutorialManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }


        protected override void Init()
        {
            base.Init();

            // Other code can ask for a refresh or a reload through this message. OnRefresh picks
            // the action from its State string.
            AddSubscribtionForCleanup(_bus.Subscribe<RefreshTutorialProviderMessage>(OnRefresh));

            // Loading waits for TutorialsInitializedMessage when the manager is not ready yet.
            // Otherwise the active tutorial is loaded at once.
            if (!_tutorialManager.TutorialsInitialized)
            {
                AddSubscribtionForCleanup(_bus.Subscribe<TutorialsInitializedMessage>(OnTutorialsInitialized));
            }
            else
            {
                LoadTutorial();
            }
        }

        protected override void DeInit()
        {
            base.DeInit();

            // Unhooks both events so the tutorial stops calling Refresh on this provider after
            // teardown.
            if (_tutorial != null)
            {
                _tutorial.OnProgress -= _tutorial_OnProgress;
                _tutorial.OnTextChanged -= _tutorial_OnTextChanged;
            }

            // This must happen before the two calls below. With _tutorial null, ReactivateButtons
            // marks every TutorialButton active, and the guard in EnableSwipeBehaviour lets the
            // locked swipe lists unlock.
            _tutorial = null;

            ReactivateButtons();
            EnableSwipeBehaviour();
        }

        private void LoadTutorial()
        {
            // The result can be null. In that case no events are hooked, and Refresh only clears
            // the tutorial UI and hides the text hint.
            _tutorial = _tutorialManager.GetActiveTutorial();

            if (_tutorial != null)
            {
                _tutorial.OnProgress += _tutorial_OnProgress;
                _tutorial.OnTextChanged += _tutorial_OnTextChanged;
            }

            Refresh();
        }

        private void OnTutorialsInitialized(TutorialsInitializedMessage msg)
        {
            LoadTutorial();
        }

        private void OnRefresh(RefreshTutorialProviderMessage msg)
        {
            // Only these two states act. Refresh publishes this same message type with the state
            // refreshFinished, which matches neither branch, so the provider's own message does
            // not trigger it again.
            if (msg.State == "initRefresh")
            {
                Refresh();
            }
            else if (msg.State == "loadTutorial")
            {
                LoadTutorial();
            }
        }


        public void Refresh()
        {
            // A missing tutorial, a finished tutorial or any step from 1 on runs the full reset
            // and reapply.
            if (_tutorial == null || _tutorial.CurrentStep == null || _tutorial.CurrentStep.Step >= 1)
            {
                // Undoes everything the previous refresh applied before the current step is
                // applied.
                HidePointer();
                DestroyOldDaDPointer();
                ReactivateButtons();
                EnableSwipeBehaviour();

                // The current step is read only for an unfinished tutorial. A fulfilled Tutorial
                // has a null CurrentStep.
                if (_tutorial != null && !_tutorial.Fulfilled)
                {
                    RefreshDragAndDropPointer(_tutorial.CurrentStep.DragAndDropPointers);
                    // RefreshButtons records _disabledButtons and _disabledBehaviours through
                    // DisableAll, which the next refresh's ReactivateButtons undoes.
                    RefreshButtons(_tutorial.CurrentStep.TutorialButtons);
                    DisableSwipeBehaviour();
                }

                // Runs whether or not a step was applied, so a missing or finished tutorial also
                // hides the text hint.
                RefreshText();
            }

            // Published on every call, including when the step check skipped the reset, so
            // listeners can always wait for refreshFinished.
            _bus.Publish<RefreshTutorialProviderMessage>(new RefreshTutorialProviderMessage(this, "refreshFinished"));
        }

        private void RefreshText()
        {
            string text = string.Empty;

            if (_tutorial != null && !_tutorial.Fulfilled && !_tutorial.Paused)
            {
                // An unchanged step ID leaves the current hint alone. A new step first hides the
                // old hint and then shows the localized text only if it is not empty, so a step
                // whose localized text is empty ends up with no hint.
                if (_currentStepID != _tutorial.CurrentStep.StepID)
                {
                    _currentStepID = _tutorial.CurrentStep.StepID;

                    text = _loca.GetString(_tutorial.CurrentStep.Text);

                    _bus.Publish(new HideHintMessage(this, "tutorial_text", false));

                    if (!string.IsNullOrEmpty(text))
                    {
                        HintConfig config = new HintConfig("tutorial_text", text, string.Empty, _tutorial.CurrentStep.TextShowsMenuButtons, HintPriority.Tutorial, 0f, _tutorial.CurrentStep.ForcePosition, true);
                        _bus.Publish(new ShowHintMessage(this, config));
                    } 
                }
            }
            else
            {
                // Clearing the ID makes the text show again when the tutorial resumes, even on the
                // same step. Example: step "a" shown, pause hides it and clears the ID, resume
                // sees "a" as new.
                _bus.Publish(new HideHintMessage(this, "tutorial_text", false));
                _currentStepID = string.Empty;
            }
        }

        private void RefreshDragAndDropPointer(IEnumerable<DragAndDropPointerConfig> dragAndDropPointers)
        {
            if(dragAndDropPointers == null)
                return;

            // Materializes the sequence once, so Any and the loop do not each enumerate it.
            var dragAndDropPointersList = dragAndDropPointers as IList<DragAndDropPointerConfig> ?? dragAndDropPointers.ToList();
            if (!dragAndDropPointersList.Any())
                return;

            // Includes inactive TutorialButtons, so buttons in hidden panels can still be targets.
            var buttons = gameObject.GetComponentsInChildren<TutorialButton>(true).ToList();

            foreach (var config in dragAndDropPointersList)
            {
                var fromTarget = new DragAndDropPointer.Target();
                var toTarget = new DragAndDropPointer.Target();

                // Buttons
                if (string.IsNullOrEmpty(config.From.Type))
                {
                    // A config SubId that is null or empty matches any button with the same Id.
                    // Otherwise the value from the button's SubId must equal the config's SubId.
                    var tutorialButton = buttons.Find(b => string.Equals(b.Id, config.From.Id) && (Equals(b.SubId.Get(), config.From.SubId) || string.IsNullOrEmpty(config.From.SubId)));
                    if (tutorialButton == null)
                    {
                        Logger.Log("[Tutorial] - start button was not found!", LogLevel.Warning);
                        // Skips this config entirely, so no pointer is created for it.
                        continue;
                    }
                    fromTarget.Go = tutorialButton.gameObject;
                    fromTarget.ScreenElement = true;
                }

                // Employee
                if (string.Equals("employee", config.From.Type))
                {
                    // Uses the first employee entity's prefab instance as a world-space target.
                    // First throws when there are no employees.
                    var entitiesOfType = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES);
                    fromTarget.Go = (entitiesOfType.First().Renderer as MeshRenderModule).PrefabInstance;
                    fromTarget.ScreenElement = false;
                }


                // Buttons
                if (string.IsNullOrEmpty(config.To.Type))
                {
                    var tutorialButton = buttons.Find(b => string.Equals(b.Id, config.To.Id) && (Equals(b.SubId.Get(), config.To.SubId) || string.IsNullOrEmpty(config.To.SubId)));
                    if (tutorialButton == null)
                    {
                        Logger.Log("[Tutorial] - end button was not found!", LogLevel.Warning);
                        continue;
                    }
                    toTarget.Go = tutorialButton.gameObject;
                    toTarget.ScreenElement = true;
                }

                // Employee
                if (string.Equals("employee", config.To.Type))
                {
                    var entitiesOfType = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES);
                    toTarget.Go = (entitiesOfType.First().Renderer as MeshRenderModule).PrefabInstance;
                    toTarget.ScreenElement = false;
                }

                var pointer = GetDragAndDropPointer();
                // A From or To whose Type is neither empty nor "employee" leaves Go null. The
                // fetched pointer then stays inactive until the next full refresh destroys it.
                if (pointer != null && fromTarget.Go != null && toTarget.Go != null)
                {
                    pointer.gameObject.SetActive(true);
                    pointer.Initialize(fromTarget, toTarget, config.Icon, 1f);
                }
            }
        }

        private void RefreshButtons(IEnumerable<TutorialActiveButton> activeButtons)
        {
			// there are no more buttons that are active in the tutorial, so just reactivate all
			if (activeButtons == null || activeButtons.Count () == 0) {
				ReactivateButtons ();
				return;
			}

            // DisableAll only runs when the step has active buttons configured.
            DisableAll();

            // Includes inactive buttons. Every button either matches a config and is enabled, or
            // is marked inactive and stops animating.
            IEnumerable<TutorialButton> buttonsList = gameObject.GetComponentsInChildren<TutorialButton>(true);
            foreach (var button in buttonsList)
            {
                string buttonSubId = button.SubId != null ? (string) button.SubId.Get() : string.Empty;
                // A button with no SubId component compares as empty. A config with an empty SubId
                // matches every button with its Id. Example: config ("shop", "2") matches only the
                // shop button whose SubId value is "2"; config ("shop", "") matches every shop
                // button.
                TutorialActiveButton config = activeButtons.FirstOrDefault(b => b.Id == button.Id && (b.SubId == string.Empty || buttonSubId == b.SubId));

                if (config != null)
                {
                    button.Active = true;
                    // Must run after DisableAll, because it re-enables exactly what DisableAll
                    // just switched off inside this button.
                    EnableAll(button);

                    if (config.Pointer != null)
                        PointTo(button, config);

                    if (config.Animate)
                        button.Animate = true;
                }
                else
                {
                    button.Animate = false;
                    button.Active = false;
                }
            }
        }

        private void EnableAll(TutorialButton button)
        {
			var selectionList = button.GetComponentsInChildren<Selectable> (true);
			// Each restored selectable is removed from _disabledButtons, so a later
			// ReactivateButtons does not touch it. The collection is copied into a new array on
			// each removal.
			foreach (var each in selectionList) {
				if (_disabledButtons.Contains (each)) {
					each.interactable = true;
					var newList = _disabledButtons.ToList ();
					newList.Remove (each);
					_disabledButtons = newList.ToArray ();
				}
			}

            IEnumerable<Behaviour> dragObjects = button.gameObject.GetComponentsInChildren<DragObject>(true);
            dragObjects = dragObjects.Concat(button.gameObject.GetComponentsInChildren<DropInventorySlotHandler>(true));

            // Re-enabled behaviours stay in _disabledBehaviours, so ReactivateButtons enables them
            // again later.
            foreach (var each in dragObjects)
            {
                if (_disabledBehaviours.Contains(each))
                {
                    each.enabled = true;
                }
            }
        }
        
        private void DisableAll()
        {
            // Only selectables that are currently interactable are switched off and recorded. Ones
            // that were already off are left off when ReactivateButtons restores the list.
            var buttons = gameObject.GetComponentsInChildren<Selectable>(true);
            List<Selectable> buttonList = new List<Selectable>();
            List<GameObject> buttonObjectList = new List<GameObject>();
            foreach(var each in buttons)
            {
                var ignoreTutorialButton = each.gameObject.GetComponent<TutorialAlwaysActiveButton>();

                // A TutorialAlwaysActiveButton stays usable unless its Id is listed in the step's
                // InactiveTutorialButtons. Its Active flag records which way it went, and the drag
                // loop below reads that flag, so this loop must run first.
                if (each.interactable && (ignoreTutorialButton == null || (!string.IsNullOrEmpty(ignoreTutorialButton.Id) && _tutorial.CurrentStep.InactiveTutorialButtons.Contains(ignoreTutorialButton.Id))))
                {
                    each.interactable = false;
                    buttonList.Add(each);
                    buttonObjectList.Add(each.gameObject);

                    if(ignoreTutorialButton != null)
                        ignoreTutorialButton.Active = false;
                }
                else if (ignoreTutorialButton != null)
                {
                    ignoreTutorialButton.Active = true;
                }
            }
            _disabledButtons = buttonList;

            IEnumerable<Behaviour> dragObjects = gameObject.GetComponentsInChildren<DragObject>(true);
            dragObjects = dragObjects.Concat(gameObject.GetComponentsInChildren<DropInventorySlotHandler>(true));
            List<Behaviour> behaviourList = new List<Behaviour>();
            foreach (var each in dragObjects)
            {
                var ignoreTutorialButton = each.gameObject.GetComponent<TutorialAlwaysActiveButton>();

                // Drag components on an object with an Active TutorialAlwaysActiveButton keep
                // running. Only components that were enabled are recorded for restoring.
                if (each.enabled && (ignoreTutorialButton == null || !ignoreTutorialButton.Active))
                {
                    each.enabled = false;
                    behaviourList.Add(each);
                }

            }
            _disabledBehaviours = behaviourList;
        }

        public void DisableSwipeBehaviour()
        {
            // Without the includeInactive flag, only swipe lists on active objects are found and
            // locked.
            IEnumerable<SwipeListConfig> swipeables = gameObject.GetComponentsInChildren<SwipeListConfig>();
            foreach (SwipeListConfig swipeable in swipeables)
            {
                swipeable.EnableSwipe = false;
                swipeable.ContentWrapper.Locked = true;

                if (!_disabledSwipeables.Contains(swipeable))
                {
                    _disabledSwipeables.Add(swipeable);
                }
            }
        }

        public void EnableSwipeBehaviour()
        {
            // Swipe lists stay locked while an unfinished tutorial is loaded; they unlock once it
            // is fulfilled or DeInit clears it.
            if (_disabledSwipeables != null && (_tutorial == null || _tutorial.Fulfilled))
            {
                foreach (SwipeListConfig swipeable in _disabledSwipeables)
                {
                    swipeable.EnableSwipe = true;
                    swipeable.ContentWrapper.Locked = false;
                }
            }
        }

        private void PointTo(TutorialButton button, TutorialActiveButton config)
        {
            var pointer = GetPointer();
            if (pointer != null)
            {
                pointer.gameObject.SetActive(true);
                pointer.PointTo(button, config);
            }
        }

        private void DestroyOldDaDPointer()
        {
            if (_dragAndDropPointerList == null)
                return;

            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = _dragAndDropPointerList.Count-1; i >= 0 ; i--)
            {
                Destroy(_dragAndDropPointerList[i].gameObject);
                _dragAndDropPointerList.RemoveAt(i);
            }
        }


        private void HidePointer()
        {
            List<TutorialPointer> removeList = null;

            foreach (var each in _pointerList)
            {
                // A destroyed pointer compares equal to null. Such entries are collected and
                // removed after the loop, because the list cannot change while it is being
                // enumerated.
                if (each != null)
                {
                    each.transform.SetParent(PointerContainer.transform, false);
                    each.gameObject.SetActive(false);
                    // Also stops the target button's animation that the pointer was showing.
                    each.TargetButton.Animate = false;
                }
                else
                {
                    if (removeList == null)
                    {
                        removeList = new List<TutorialPointer>();
                    }
                    removeList.Add(each);
                }
            }

            if (removeList != null)
            {
                foreach (var each in removeList)
                {
                    _pointerList.Remove(each);
                }
            }
        }


        private DragAndDropPointer GetDragAndDropPointer()
        {
            // Reuses the first inactive pointer. Otherwise a new instance is created under
            // PointerContainer, left inactive, and added to the list; the caller activates it.
            var pointer = _dragAndDropPointerList.FirstOrDefault(each => !each.gameObject.activeSelf);
            if (pointer == null)
            {
                pointer = Instantiate(DragAndDropPointer).GetComponent<DragAndDropPointer>();
                pointer.transform.SetParent(PointerContainer.transform, false);
                pointer.gameObject.SetActive(false);
                _dragAndDropPointerList.Add(pointer);
            }
            return pointer;
        }

        private TutorialPointer GetPointer()
        {
            // Same pooling as GetDragAndDropPointer. Pointers here are only deactivated by
            // HidePointer, never destroyed by this class.
            var pointer = _pointerList.FirstOrDefault(each => !each.gameObject.activeSelf);
            if (pointer == null)
            {
                pointer = Instantiate(Pointer).GetComponent<TutorialPointer>();
                pointer.transform.SetParent(PointerContainer.transform, false);
                pointer.gameObject.SetActive(false);
                _pointerList.Add(pointer);
            }
            return pointer;
        }

        private void ReactivateButtons()
        {
            // With no tutorial loaded, every TutorialButton is marked active. With a tutorial, the
            // Active flags are left to RefreshButtons.
            if (_tutorial == null)
            {
                IEnumerable<TutorialButton> buttonsList = gameObject.GetComponentsInChildren<TutorialButton>(true);
                foreach (TutorialButton button in buttonsList)
                {
                    button.Active = true;
                }
            }

			// Null entries are skipped in case recorded components were destroyed since
			// DisableAll. Setting the field to null makes a second call do nothing here.
			if (_disabledButtons != null)
			{
				foreach (var each in _disabledButtons)
				{
					if (each != null)
					{
						each.interactable = true;
					}
				}
				_disabledButtons = null;
			}

			if (_disabledBehaviours != null)
			{
				foreach (var each in _disabledBehaviours)
				{
					if (each == null)
						continue;

					each.enabled = true;
				}
				_disabledBehaviours = null;
			}
        }

        private void _tutorial_OnProgress(object sender, TutorialEventArgs args)
        {
            // Refreshes when the tutorial has finished (null step) or has moved to a step other
            // than the one whose text was last shown. Progress within that same step is ignored.
            if (args.Tutorial.CurrentStep == null || _currentStepID != args.Tutorial.CurrentStep.StepID)
            {
                Refresh();
            }
        }

        private void _tutorial_OnTextChanged(object sender, TutorialEventArgs args)
        {
            // Always refreshes, but RefreshText publishes the hint again only when the step ID
            // differs from the last one shown.
            Refresh();
        }
    }
}

/*
 * Listens on the message bus for hint, loading-screen, navigation, window, popup and employee
 * messages, and decides which of the configured renderers shows each hint while driving the
 * advisor's animation. A bitmask of game states (window open, employee context menu open) sends
 * hints that have no fixed position to the top renderer. The hint types a user closes with
 * DontShowAgain set are kept in a list. That list is read from PlayerPrefs as JSON in Start and
 * written back in OnDestroy. During a loading screen only the latest hint is held, and it is
 * replayed when the screen hides. Update slides an advisor back on whenever every renderer reports
 * its advisor hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Gifts.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Navigator.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using Newtonsoft.Json;
using UnityEngine;

namespace Alvario.Stonies.Modules.Hints
{
    public class HintManager : MonoBehaviour
    {
        /// <summary>
        /// Each value is a separate bit, so both states can be active at once. They are set with |
        /// and cleared with &amp; ~.
        /// </summary>
        [Flags]
        public enum GameStates
        {
            OpenWindow = 1,
            EmployeeContextMenu = 2
        }

        /// <summary>
        /// A hint config with Arbitrarily lets ShowHint choose Top or Bottom from the current game
        /// state.
        /// </summary>
        public enum RenderTypes
        {
            Bottom,
            Top,
            Arbitrarily
        }

        /// <summary>
        /// Pairs a scene renderer with its slot. ShowHint matches on RenderType, so every entry
        /// sharing the chosen type receives the hint.
        /// </summary>
        [Serializable]
        public class HintRendererRef
        {
            [SerializeField] public HintsRenderer Renderer;
            [SerializeField] public RenderTypes RenderType;
        }

        public AutoAnimationController AdvisorController;
        public GameObject ReminderSpeechBubble;
        public HintRendererRef[] Renderers;
        /// <summary>
        /// Converts a hint's word count into talking seconds. For example, 50 words / 250 * 60 = 12
        /// seconds.
        /// </summary>
        private const float WordsPerMinute = 250;
        private const string HintDictKey = "read_hints";
        /// <summary>
        /// Kept so a newer DinoDoSpeaking call can stop an earlier scheduled return to "default".
        /// </summary>
        private IEnumerator _activityCoroutine;
        private IMessageBus _bus;
        private HintConfig _config;
        /// <summary>
        /// The renderer that last received a hint. Refresh and OnHideHint read its Hint.Config.
        /// </summary>
        private HintsRenderer _currentRenderer;
        private GameStates _gameState;
        private bool _loading;
        /// <summary>
        /// Holds only one message, so a newer hint during loading overwrites an older one.
        /// </summary>
        private ShowHintMessage _pendingMessage;
        private ICollection<string> _alreadyReadHints;
        private GalsaNia.Quatatia.Modules.Employees.EmployeeDataProvider _selectedEmployee;

        private void Start()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus.Subscribe<ShowHintMessage>(OnShowHint);
            _bus.Subscribe<HideHintMessage>(OnHideHint);
            _bus.Subscribe<Navigate>(OnNavigate);
            _bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
            _bus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden);
            _bus.Subscribe<EmployeeContextMenuOpenedMessage>(OnShowEmployeeContextMenu);
            _bus.Subscribe<EmployeeContextMenuClosedMessage>(OnHideEmployeeContextMenu);
            _bus.Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected);
            _bus.Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected);
            _bus.Subscribe<AllInitializedMessage>(OnAllInitialized);
            _bus.Subscribe<WindowClosedMessage>(OnWindowClosed);
            _bus.Subscribe<WindowOpenedMessage>(OnWindowOpened);
            _bus.Subscribe<PopupOpenedMessage>(OnOpenedPopup);
            _bus.Subscribe<PopupClosedMessage>(OnPopupClosedMessage);

            // If the key is missing, or the stored JSON is "null", the list stays null and is
            // replaced with an empty one below.
            if (PlayerPrefs.HasKey(HintDictKey))
            {
                var json = PlayerPrefs.GetString(HintDictKey);
                _alreadyReadHints = JsonConvert.DeserializeObject<List<string>>(json);
            }

            if (_alreadyReadHints == null)
                _alreadyReadHints = new List<string>();
            foreach (var r in Renderers)
            {
                // Removing the handler before adding it keeps it attached once per renderer.
                r.Renderer.EventClickClose -= RendererOnEventClickClose;
                r.Renderer.EventClickClose += RendererOnEventClickClose;
            }
        }

        /// <summary>
        /// Raised by a renderer's OnClick before it clears its hint, so r.Hint.Config still
        /// describes the closed hint. The top advisor slides back on in every case. The hint type
        /// is recorded only for non-tutorial hints with DontShowAgain set, and Contains prevents
        /// duplicates.
        /// </summary>
        private void RendererOnEventClickClose(HintsRenderer r)
        {
            // This is in for the reminder to show up again
            foreach (var reference in Renderers)
            {
                if (reference.RenderType == RenderTypes.Top)
                {
                    reference.Renderer.SlideDragonOn();
                    break;
                }
            }

            if (r == null || r.Hint == null || r.Hint.Config == null) return;
            if (r.Hint.Config.Priority == HintPriority.Tutorial ||
                r.Hint.Config.Priority == HintPriority.TutorialFinished) return;
            if (!_alreadyReadHints.Contains(r.Hint.Config.HintType) && r.Hint.Config.DontShowAgain)
                _alreadyReadHints.Add(r.Hint.Config.HintType);
        }

        /// <summary>
        /// Persists the read-hint list as JSON under HintDictKey, so Start can restore it next
        /// session.
        /// </summary>
        private void OnDestroy()
        {
            var json = JsonConvert.SerializeObject(_alreadyReadHints);
            PlayerPrefs.SetString(HintDictKey, json);
        }

        private bool IsGameStateActive(GameStates state)
        {
            // True only when every bit of state is set in _gameState.
            return (_gameState & state) == state;
        }

        private RenderTypes GetCurrentRenderType()
        {
            if (IsGameStateActive(GameStates.EmployeeContextMenu) || IsGameStateActive(GameStates.OpenWindow))
                return RenderTypes.Top;
            return RenderTypes.Bottom;
        }

        private IEnumerator SetActivityDelayed(float delay, string activity)
        {
            yield return new WaitForSeconds(delay);

            AdvisorController.SetActivity(activity);
        }

        private void HideAll()
        {
            foreach (var r in Renderers)
            {
                r.Renderer.Hide();
            }
        }

        /// <summary>
        /// Republishes the last shown config through the bus rather than calling ShowHint directly,
        /// so it is deferred like any other hint while loading.
        /// </summary>
        public void OnClick()
        {
            if (_config != null)
                _bus.Publish(new ShowHintMessage(this, _config));
        }

        /// <summary>
        /// Re-shows the current hint so its slot is chosen again after a state change. The config
        /// reference is passed before ShowHint clears the renderers.
        /// </summary>
        private void Refresh()
        {
            if (_currentRenderer == null || _currentRenderer.Hint == null || _currentRenderer.Hint.Config == null)
                return;
            ShowHint(_currentRenderer.Hint.Config);
        }

        /// <summary>
        /// Reactivates the advisor and sets "talking". It cancels any pending revert and schedules
        /// "default" after the given seconds.
        /// </summary>
        private void DinoDoSpeaking(float duration)
        {
            gameObject.SetActive(true);
            AdvisorController.SetActivity("talking");
            if (_activityCoroutine != null)
            {
                StopCoroutine(_activityCoroutine);
                _activityCoroutine = null;
            }

            _activityCoroutine = SetActivityDelayed(duration, "default");
            StartCoroutine(_activityCoroutine);
        }

        private void ShowHint(HintConfig config)
        {
            if (config == null) return;
            // Hint types the user closed with DontShowAgain are silently skipped.
            if (_alreadyReadHints.Contains(config.HintType) && config.DontShowAgain) return;
            // first make sure every renderer is hidden wiht immediatly disabling messages
            foreach (var r in Renderers)
            {
                r.Renderer.KillActiveMessage();
                r.Renderer.Hide();
            }

            RenderTypes rt;
            // A fixed position is used as is. A bottom hint also deselects the selected employee.
            if (config.HintPosition != RenderTypes.Arbitrarily)
            {
                rt = config.HintPosition;
                if (rt == RenderTypes.Bottom && _selectedEmployee != null)
                    _selectedEmployee.Selected = false;
            }
            else
            {
                // With Arbitrarily, tutorial priorities prefer Bottom and all others prefer Top.
                // Bottom is used only if the state also gives Bottom. For example, a tutorial hint
                // while a window is open goes to Top.
                var newRt = (config.Priority == HintPriority.Tutorial ||
                             config.Priority == HintPriority.TutorialFinished)
                    ? RenderTypes.Bottom
                    : RenderTypes.Top;
                rt = GetCurrentRenderType() == RenderTypes.Bottom && newRt == RenderTypes.Bottom
                    ? RenderTypes.Bottom
                    : RenderTypes.Top;
            }

            // Renderers of other slots slide off and hide. Matching ones slide on, show the hint
            // and become _currentRenderer.
            foreach (var r in Renderers)
            {
                if (r.RenderType != rt)
                {
                    if (r.RenderType == RenderTypes.Top)
                        r.Renderer.SlideDragonOff();
                    if (r.RenderType == RenderTypes.Bottom)
                        r.Renderer.SlideTutorialOff();
                    r.Renderer.Hide();
                }
                else
                {
                    if (r.RenderType == RenderTypes.Top)
                        r.Renderer.SlideDragonOn();
                    if (r.RenderType == RenderTypes.Bottom)
                        r.Renderer.SlideTutorialOn();
                    r.Renderer.ShowHint(config);
                    _currentRenderer = r.Renderer;
                    // Words are counted by splitting on single spaces. Float division applies
                    // because WordsPerMinute is a float: "Hire a new clerk" gives 4 / 250 * 60 =
                    // 0.96 seconds.
                    DinoDoSpeaking(config.Text.Split(' ').Length / WordsPerMinute * 60);
                }
            }

            // Remembered so OnClick can publish the same hint again.
            _config = config;
        }

        private void BringAdvisorToFront()
        {
            // Only z changes. BringAdvisorToBack uses the opposite depth, 140.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -140);
        }

        private void BringAdvisorToBack()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 140);
        }

        /// <summary>
        /// Any window closing sends the advisor back and reactivates it.
        /// </summary>
        private void OnWindowClosed(WindowClosedMessage windowClosedMessage)
        {
            BringAdvisorToBack();
            gameObject.SetActive(true);
        }

        private void OnWindowOpened(WindowOpenedMessage windowOpenedMessage)
        {
            if (windowOpenedMessage.WindowType == typeof(BankWindow))
            {
                BringAdvisorToBack();
            }
        }

        private void OnAllInitialized(AllInitializedMessage allInitializedMessage)
        {
            // Sets "talking" and then "default" in direct succession.
            AdvisorController.SetActivity("talking");
            AdvisorController.SetActivity("default");
        }

        private void OnPopupClosedMessage(PopupClosedMessage popupClosedMessage)
        {
            if (popupClosedMessage.PopupType == typeof(DailyGiftsNotification))
                BringAdvisorToBack();
        }

        private void OnOpenedPopup(PopupOpenedMessage popupOpenedMessage)
        {
            if (popupOpenedMessage.PopupType == typeof(DailyGiftsNotification))
                BringAdvisorToFront();
        }

        /// <summary>
        /// Show sets the OpenWindow flag. Any other action clears it and returns without changing
        /// activation. Neither path calls Refresh, so a visible hint keeps its slot until the next
        /// one.
        /// </summary>
        private void OnNavigate(Navigate msg)
        {
            if (msg.Action == NavigateAction.Show)
            {
                _gameState = _gameState | GameStates.OpenWindow;
            }
            else
            {
                _gameState = _gameState & ~GameStates.OpenWindow;
                return;
            }

            // The advisor is deactivated over story task and friends screens, and reactivated over
            // any other screen shown.
            if (msg.ScreenType != typeof(StoryTaskWindow) && msg.ScreenType != typeof(GalsaNia.Quatatia.Modules.Friends.Scripts.FriendsWindow))
                gameObject.SetActive(true);
            else
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the flag only if it is set.
        /// </summary>
        private void OnHideEmployeeContextMenu(EmployeeContextMenuClosedMessage obj)
        {
            var contextMenuIsActive = (_gameState & GameStates.EmployeeContextMenu) == GameStates.EmployeeContextMenu;

            if (!contextMenuIsActive)
                return;

            _gameState = _gameState & ~GameStates.EmployeeContextMenu;
        }

        /// <summary>
        /// Sets the flag only once, then re-shows the current hint so it moves to the top slot.
        /// </summary>
        private void OnShowEmployeeContextMenu(EmployeeContextMenuOpenedMessage employeeContextMenuOpenedMessage)
        {
            var contextMenuIsActive = (_gameState & GameStates.EmployeeContextMenu) == GameStates.EmployeeContextMenu;

            if (contextMenuIsActive)
                return;


            _gameState = _gameState | GameStates.EmployeeContextMenu;
            Refresh();
        }


        private void OnShowHint(ShowHintMessage msg)
        {
            // The reminder bubble is hidden even when the hint itself is deferred.
            ReminderSpeechBubble.SetActive(false);
            if (_loading)
            {
                _pendingMessage = msg;
                return;
            }

            ShowHint(msg.Config);
        }

        /// <summary>
        /// Does nothing if no hint is current. An expired hint shows the reminder bubble. If the
        /// current renderer has no Advisor, every renderer that has one slides its advisor on. The
        /// hint is hidden only when the message's HintType matches the current one.
        /// </summary>
        private void OnHideHint(HideHintMessage msg)
        {
            if (_currentRenderer == null || _currentRenderer.Hint == null || _currentRenderer.Hint.Config == null)
                return;
            if (msg.Expired)
            {
                ReminderSpeechBubble.SetActive(true); //Hint Expired, so show a little reminder.
                if (_currentRenderer.Advisor == null) //show grey advisor
                {
                    foreach (var r in Renderers)
                        if (r.Renderer.Advisor != null)
                        {
                            r.Renderer.SlideDragonOn();
                        }
                }
            }

            if (string.Equals(msg.HintType, _currentRenderer.Hint.Config.HintType))
            {
                _currentRenderer.KillActiveMessage();
                _currentRenderer.Hide();
            }
        }

        private void OnShowLoadingScreen(ShowLoadingScreenMessage msg)
        {
            gameObject.SetActive(false);
            _loading = true;
            HideAll();
        }

        /// <summary>
        /// _loading is cleared before the replay; otherwise OnShowHint would store the message
        /// again instead of showing it.
        /// </summary>
        private void OnLoadingScreenHidden(LoadingScreenHiddenMessage msg)
        {
            gameObject.SetActive(true);

            _loading = false;
            // The pending message is cleared before it is replayed, so it is shown only once.
            if (_pendingMessage != null)
            {
                var pending = _pendingMessage;
                _pendingMessage = null;
                OnShowHint(pending);
            }
        }

        private void OnEmployeeDeselected(EmployeeDeselectedMessage employeeDeselectedMessage)
        {
            _selectedEmployee = null;
        }


        private void OnEmployeeSelected(EmployeeSelectedMessage employeeSelectedMessage)
        {
            _selectedEmployee = employeeSelectedMessage.Employee;
        }

        /// <summary>
        /// If every renderer reports AdvisorHidden (trivially so for an empty array), the first
        /// renderer with an Advisor slides it on. Because this runs every frame, a new slide is
        /// started each frame while all stay hidden.
        /// </summary>
        private void Update()
        {
            bool allHidden = true;
            foreach (HintRendererRef r in Renderers)
            {
                if (!r.Renderer.AdvisorHidden)
                {
                    allHidden = false;
                    break;
                }
            }

            if (allHidden)
            {
                foreach (HintRendererRef r in Renderers)
                {
                    if (r.Renderer.Advisor != null)
                    {
                        r.Renderer.SlideDragonOn();
                        break; //ignore the rest
                    }
                }
            }
        }
    }
}

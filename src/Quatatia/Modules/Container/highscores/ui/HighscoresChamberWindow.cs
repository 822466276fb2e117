/*
 * Shows one highscore table at a time and scrolls to the signed-in user's row. The table is chosen
 * by cycling through every HighscoresType and HighscoresFilter value. Before the first display, a
 * validated username is required; without one, a set-account popup is shown. The popup's name
 * check and account submission go to the user manager, and validation results are shown on the
 * popup. When the popup closes, the window either draws the table or closes. Every
 * HighscoresChangedMessage redraws the current table, and the back button returns to the container
 * window.
 */
using GalsaNia.Quatatia.Helper;
using Quatatia.Modules.Container.ui;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Windows;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using System;
using System.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using Quatatia.Modules.Container.highscores;
using System.Collections;
using Alvario.Stonies.Modules.User.Messages;
using UnityEngine.UI;
using Quatatia.Modules.Container.highscores.messages;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Friends.Scripts;

namespace Quatatia.Modules.Container.highscores.ui
{
    public class HighscoresChamberWindow : BaseWindow<ChamberWindowAction>
    {
        #region Fields

        public Text TxtCurrentSelectedType;
        public Text TxtCurrentSelectedFilter;

        public ListConfig ListConfig;

        public ScrollRect ScrollList;

        private IHighscoresManager _highscoresManager;
        private ListProvider<VOHighscoreEntry, HighscoreEntryViewModel> _listProvider;
        private IEnumerable<HighscoresType> _highscoresTypes;
        private IEnumerable<HighscoresFilter> _highscoresFilters;
        private int _currentTypeIndex;
        private int _currentFilterIndex;

        private string _userName;

        #endregion

        #region Constructors

        public HighscoresChamberWindow()
        {
            // Enum values are kept in declaration order. The selected type and filter are indices
            // into these sequences, and both start at the first value.
            _highscoresTypes = Enum.GetValues(typeof(HighscoresType)).Cast<HighscoresType>();
            _highscoresFilters = Enum.GetValues(typeof(HighscoresFilter)).Cast<HighscoresFilter>();
        }
        #endregion

        #region BaseWindow implementation

        protected override void registerServices()
        {
            base.registerServices();

            _highscoresManager = ServiceLocator.Instance.GetService<IHighscoresManager>();
        }

        protected override void Init()
        {
            base.Init();

            // Without a validated username nothing is drawn yet. The table appears from
            // OnCloseSetAccountNot once validation has succeeded.
            if (ValidateUsername())
            {
                Refresh();
            }

            // Every later server response redraws the table, including the one that a lookup in
            // Refresh may have requested.
            AddSubscribtionForCleanup(_bus.Subscribe<HighscoresChangedMessage>(OnHighscoresChanged));
        }

        private void OnNoUsernamePopupClosed(INotification not)
        {
            OnClosed();
        }

        private void OnSetAccountButtonClicked(INotification not)
        {
            OnClosed();
            _bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        #endregion

        #region IWindowView implementation

        public override void OnAwake()
        {
            base.OnAwake();

            // The list provider is created once per window instance. Each row it binds goes
            // through UpdateEntry, which assigns Data and so redraws the row.
            if (_listProvider == null)
            {
                _listProvider = new ListProvider<VOHighscoreEntry, HighscoreEntryViewModel>(ListConfig);
                _listProvider.UpdateDelegate = UpdateEntry;
            }
        }

        #endregion

        #region Methods
        
        private void Refresh()
        {
            // Reads the manager's current table. If this lookup triggers a new request, the answer
            // arrives later through OnHighscoresChanged, which calls Refresh again.
            var data = _highscoresManager.GetHighscores(_highscoresTypes.ElementAt(_currentTypeIndex), _highscoresFilters.ElementAt(_currentFilterIndex)).Entries;
            _listProvider.UpdateData(data);

            var index = 0;
            var userPoints = data.FirstOrDefault(e => e.Name.Equals(_userName));
            float scrollPos = 1f;
            if (userPoints!=null)
            {
                index = data.IndexOf(userPoints);
                // The vertical normalized position runs from 1 at the top to 0 at the bottom. The
                // user at index 25 of 100 entries gives 1 - 25/100 = 0.75. If the user has no row,
                // the list stays at the top.
                scrollPos = 1f - (float)index/(float)data.Count();
            }

            var FocusDelay = 0.5f;
            // The position is applied through Bootstrap after FocusDelay seconds instead of at
            // once. StopMovement then cancels any scroll inertia so the position holds.
            Bootstrap.Instance.WaitForSeconds(() =>
            {
                ScrollList.normalizedPosition = new Vector2(0, scrollPos);
                ScrollList.verticalNormalizedPosition = scrollPos;
                ScrollList.horizontalNormalizedPosition = 0;
                ScrollList.StopMovement();
            }, FocusDelay);

            // The labels come from localization keys built from the enum names, for example
            // "highscores_filter_" followed by the filter's name.
            TxtCurrentSelectedFilter.text = Loca.Get("highscores_filter_" + _highscoresFilters.ElementAt(_currentFilterIndex).ToString());
            TxtCurrentSelectedType.text = Loca.Get("highscores_type_" + _highscoresTypes.ElementAt(_currentTypeIndex).ToString());
        }

        public void SwitchHighscoresType(int direction)
        {
            // The index wraps at both ends. With three types, +1 from index 2 goes to 0 and -1
            // from index 0 goes to 2. Overshooting jumps to the opposite end instead of wrapping
            // by the remainder, so +2 from index 2 lands on 0.
            _currentTypeIndex += direction;
            if (_currentTypeIndex >= _highscoresTypes.Count())
            {
                _currentTypeIndex = 0;
            }
            if (_currentTypeIndex < 0)
            {
                _currentTypeIndex = _highscoresTypes.Count() - 1;
            }

            Refresh();
        }

        public void SwitchHighscoresFilter(int direction)
        {
            // Same wrap-around as SwitchHighscoresType, applied to the filter values.
            _currentFilterIndex += direction;
            if (_currentFilterIndex >= _highscoresFilters.Count())
            {
                _currentFilterIndex = 0;
            }
            if (_currentFilterIndex < 0)
            {
                _currentFilterIndex = _highscoresFilters.Count() - 1;
            }

            Refresh();
        }

        private void UpdateEntry(HighscoreEntryViewModel vm, VOHighscoreEntry data)
        {
            vm.Data = data;
        }

        private void OnHighscoresChanged(HighscoresChangedMessage msg)
        {
            Refresh();
        }

        public void OnBackButtonClicked()
        {
            OnCloseClicked();

            // Reopens the container window for the same container this chamber was opened from.
            ContainerWindowAction action = new ContainerWindowAction(_windowAction.Container);
            _bus.Publish(new Navigate(this, typeof(ContainerWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, false));
        }
        #region Helper Methods
        public Text TxtCurrentSelectedType1
        {
            get { return TxtCurrentSelectedType; }
        }

        public bool ValidateUsername()
        {
            var userManager = ServiceLocator.Instance.GetService<IUserManager>();
            Bootstrap.LoginData loginData;
            var user = userManager.User;
            var hasOldLoginData = Bootstrap.HasOldLoginData(out loginData);
            // A validated username becomes the name that Refresh highlights and scrolls to.
            if (user.Settings.UsernameValidated)
            {
                _userName = user.Username;
                return true;
            }
            else
            {
                var setAccountNotificationData = new global::Alvario.Stonies.Modules.Notifications.SetAccountNotificationData()
                {
                    Title = Loca.Get("popup_set_username_title"),
                    Content = Loca.Get("popup_set_username_description"),
                    SavedUsername = userManager.User.Settings.UsernameValidated ? userManager.User.Username : string.Empty,
                    ShowPasswordOptions = false
                };
                // These callbacks route the popup's name check, account submission and closing
                // back into this window.
                setAccountNotificationData.OnSubmitName += OnSubmitName;
                setAccountNotificationData.OnSubmit += OnSubmitAccount;
                setAccountNotificationData.OnClose += OnCloseSetAccountNot;

                // No buttons are passed, so the popup's callbacks alone drive the flow.
                var notificationConfig = new NotificationConfig(typeof(global::Alvario.Stonies.Modules.Notifications.SetAccountNotification), new NotificationButton[] { }, setAccountNotificationData);

                _bus.Publish(new ShowPopupMessage(this, notificationConfig));

                // This subscription is registered for cleanup and released together with the
                // window.
                AddSubscribtionForCleanup(_bus.Subscribe<ValidatedCredentialsMessage>(OnCredentialsValidated));

                return false;
            }
        }

        private void OnSubmitName(global::Alvario.Stonies.Modules.Notifications.SetAccountNotification setAccountNotification)
        {
            // Hands the typed name to the user manager for checking. This window reacts to
            // ValidatedCredentialsMessage in OnCredentialsValidated.
            ServiceLocator.Instance.GetService<IUserManager>().ValidateUsername(setAccountNotification.InUsername.text);
        }

        private void OnCloseSetAccountNot(global::Alvario.Stonies.Modules.Notifications.SetAccountNotification setAccountNotification)
        {
            // Closing the popup decides what happens to the window. If a username was validated by
            // then, it is adopted and the table is drawn; otherwise the whole window closes.
            if (ServiceLocator.Instance.GetService<IUserManager>().User.Settings.UsernameValidated)
            {
                _userName = ServiceLocator.Instance.GetService<IUserManager>().User.Username;
                Refresh();
            }
            else
            {
                OnClosed();
            }
        }

        private void OnCredentialsValidated(ValidatedCredentialsMessage validatedCredentialsMessage)
        {
            // The popup is looked up in the scene. If it is already gone, the message is ignored.
            var notification = FindObjectOfType<global::Alvario.Stonies.Modules.Notifications.SetAccountNotification>();
            if (notification == null)
            { return; }

            switch (validatedCredentialsMessage.MessageReason)
            {
                case ValidatedCredentialsMessage.Reason.UsernameAllreadyGiven:
                    notification.SetNameInvalid(Loca.Get("username_already_in_use"));
                    break;
                // A password mismatch leaves the popup unchanged.
                case ValidatedCredentialsMessage.Reason.PasswordsDontMatch:
                    break;
                case ValidatedCredentialsMessage.Reason.CredentialsAreValid:
                    notification.SetNameValid();
                    break;
                case ValidatedCredentialsMessage.Reason.AccountSet:
                    notification.SetNameValid();
                    break;
                default:
                    // A reason not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnSubmitAccount(global::Alvario.Stonies.Modules.Notifications.SetAccountNotification setAccountNotification)
        {
            StartCoroutine(SetAccountCoroutine(setAccountNotification));
        }

        private IEnumerator SetAccountCoroutine(global::Alvario.Stonies.Modules.Notifications.SetAccountNotification notification)
        {
            var batchManager = ServiceLocator.Instance.GetService<IBatchManager>();
            // Waits until no batches are pending before setting the account, then stores the typed
            // name as the local username.
            yield return new WaitUntil(() => batchManager.BatchesPending == false);
            ServiceLocator.Instance.GetService<IUserManager>().SetAccount(notification.InUsername.text, notification.InPassword.text);
            ServiceLocator.Instance.GetService<IUserManager>().User.Username = notification.InUsername.text;
        }
        #endregion
        #endregion
    }
}

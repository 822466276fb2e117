/*
 * Turns failures into a controlled restart or shutdown, and handles the app losing and regaining
 * focus. Unity exceptions reach HandleLog, which logs them and publishes a TerminateGameMessage.
 * OnTerminateGame, subscribed in Start, either reloads at once after a long absence or shows an
 * error popup whose button reloads, opens support or quits. _attemptingRestart and _error gate
 * repeated terminations, and Update also consumes _error to deinitialize the application once.
 * PauseGame records when the app went to the background; on return it raises AbsentTimeExceeded if
 * the gap is too long, which feeds back into OnTerminateGame.
 */
using System;
using System.Diagnostics;
using System.Text;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Games.Stonies;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Alvario.Commands;
using Alvario.Stonies.Modules.LocalNotifications;
using Alvario.Stonies.Tracking;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Logger = GalsaNia.Core.Utils.Logger;

public partial class Bootstrap
{
    /// <summary>
    /// Set whenever an error popup or reload is started; Update consumes it on its next run to stop
    /// input and publish DeInitializeApplicationMessage, then clears it.
    /// </summary>
    private bool _error = false;
    /// <summary>
    /// Stays true from the first accepted termination until OnLoggedIn clears it, so further
    /// terminations are ignored while a restart is pending.
    /// </summary>
    private bool _attemptingRestart = false;

    private IResourceManager _resourceManager;

    private void RegisterForErrors()
    {
        Application.logMessageReceived += HandleLog;
    }

    private void HandleLog(string log, string stackTrace, LogType type)
    {
        // Only exceptions trigger termination; errors, warnings and plain logs pass through
        // untouched.
        if (type == LogType.Exception)
        {
            // The same exception message repeated back to back, such as one thrown every frame, is
            // reported and published only once.
            if (_lastLog.Equals(log))
            {
                return;
            }
            // Unity can deliver an empty stack trace; the trace of this handler's own call is
            // captured instead, so the log entry always carries one.
            _serviceLocator.GetService<ErrorLogger>().LogError(type, log + " " +
                ((stackTrace == null || stackTrace == string.Empty)
                    ? new StackTrace().ToString()
                    : stackTrace));

            // The exception text travels as the WebError message, so OnTerminateGame appends it to
            // the popup content.
            _eventBus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, new WebError{message = log}));
            _lastLog = log;

        }
    }

    private void OnTerminateGame(TerminateGameMessage message)
    {
        // && binds tighter than ||, so the body runs when no restart is pending and no error is
        // flagged, or always for WrongCredentials, which can therefore show another popup.
        if (!_attemptingRestart && !_error || message.ErrorType == TerminateError.WrongCredentials)
        {
            _attemptingRestart = true;

            // After a long absence no popup is shown: the loading screen covers the game and
            // ReloadGame(false) runs at the end of the current frame.
            if (message.ErrorType == TerminateError.AbsentTimeExceeded)
            {
                _error = true;

                _eventBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
                this.WaitTillNextFrame(ReloadGame, false);
            }
            else
            {
                // Defaults for any error type the switch below does not handle; each case
                // overwrites only the fields it needs.
                var content = _loca.GetString("error_main_global_error_text");
                var title = _loca.GetString("general_error");
                var icon = "icon_unoccupied_dudes";
                var buttonText = _loca.GetString("button_reload_game");
                GalsaNia.Quatatia.Modules.Notifications.NotificationButton.NotificationDelegate action = OnTerminate;
                // A result equal to the key itself is treated as a missing translation and
                // replaced by built-in English text; the same check guards the timeout texts
                // below.
                if (buttonText == "button_reload_game")
                {
                    buttonText = "Restart";
                }

                switch (message.ErrorType)
                {
                    case TerminateError.CriticalCommunicationTimeout:

                        content = _loca.GetString("error_communication_timeout");
                        if (content == "error_communication_timeout")
                        {
                            content = "No connection to server. Check if there is an active connection to the internet and try again.";
                        }
                        title = _loca.GetString("communication_error");
                        if (title == "communication_error")
                        {
                            title = "Connection problems";
                        }
                        icon = "icon_disconnected";
                        break;
                    case TerminateError.ForceRestart:
                        content = _loca.GetString("popup_app_restart_requested_content");
                        title = _loca.GetString("popup_app_restart_requested_title");
                        break;
                    case TerminateError.WrongCredentials:
                        content = "Username or password incorrect. App will restart.";
                        title = "Wrong credentials";
                        break;
                    case TerminateError.SteamClientNotRunning:
                        content = Loca.Get("popup_steamclient_not_running_content");
                        title = Loca.Get("popup_steamclient_not_running_title");
                        break;

                    case TerminateError.AccountBanned:
                        content = _loca.GetString("popup_account_banned_content");
                        title = _loca.GetString("popup_account_banned_title");
                        buttonText = _loca.GetString("button_support");
                        // Banned accounts get no reload: the button opens SupportUrl and quits the
                        // app.
                        action = (_) => 
                        {
                            Application.OpenURL(SupportUrl);
                            Application.Quit();
                        };
                        break;
                }

                // Error codes are checked after the switch, so they override content chosen by
                // error type; -1 swaps in the duplicate-login text and still gets the server
                // message appended below.
                if (message.Error != null)
                {
                    if (message.Error.code == -1)
                    {
                        content = _loca.GetString("error_duplicate_login");
                    }
                    else if(message.Error.code == ClientWrong)
                    {
                        // ClientWrong and the maintenance codes leave through
                        // ShowUnavailableNotification, whose only button quits instead of
                        // reloading.
                        ShowUnavailableNotification(_loca.GetString("error_no_longer_logged_in"));
                        return;
                    }
                    else if (message.Error.code == WipMode || message.Error.code == AdminMode || message.Error.code == ForceReload)
                    {
                        ShowUnavailableNotification(message.Error.message);
                        return;
                    }

                    if (message.Error.message != null )
                    {
                        // Example: content Server error with message timeout becomes Server error,
                        // a blank line, then timeout.
                        content += "\n\n" + message.Error.message;
                    }

                    
                }


                Logger.Log(title + ": " + content, LogLevel.Error);

                // Flagged so the next Update deinitializes the running game underneath the popup.
                _error = true;

                _eventBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));

                _eventBus.Publish(new ShowPopupMessage(
                                      this,
                                      new NotificationConfig(typeof(ErrorNotification),
                                                             new NotificationButton(buttonText, action),
                                                            new ErrorNotificationData() { Content = content, Title = title, ShowInForeignPark = true, Icon = icon }
                                      )));

                // The focus message is sent only when a FocusAndSpawnComponent exists; it points
                // the view at that component's FocusCell.
                var focusComp = ServiceLocator.Instance.GetService<IInstanceManager>().FocusAndSpawnComponent;

                if (focusComp != null)
                {
                    _eventBus.Publish(new FocusMessage(ServiceLocator.Instance.GetService<IInstanceManager>().FocusAndSpawnComponent.FocusCell, this));
                }
            }
        }
    }
    /// <summary>
    /// Shows a popup with a fixed title and the given text whose OK button quits the application,
    /// and flags _error so Update deinitializes the game behind it.
    /// </summary>
    protected void ShowUnavailableNotification(string message)
    {
        _error = true;

        _eventBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));


        var data = new ErrorNotificationData() {Content = message, Title = "Currently not available"};
        var config = new NotificationConfig(typeof (ErrorNotification),
            new NotificationButton("OK", (_) => Application.Quit()), data);

        _eventBus.Publish(new ShowPopupMessage(this, config));


        var focusComp = ServiceLocator.Instance.GetService<IInstanceManager>().FocusAndSpawnComponent;

        if (focusComp != null)
        {
            _eventBus.Publish(
                new FocusMessage(
                    ServiceLocator.Instance.GetService<IInstanceManager>().
                        FocusAndSpawnComponent.FocusCell, this));
        }
    }

    /// <summary>
    /// Restarts the flow Start begins: the error counter is reset and version validation runs
    /// again, with its result handled in OnGameVersionValidated as at startup.
    /// </summary>
    public void ReloadGame(bool newLogin = false)
    {
        GC.Collect();
        _serviceLocator.GetService<ErrorLogger>().ResetErrorCount();
        _serviceLocator.GetService<IUserManager>().ValidateVersion();
    }

    /// <summary>
    /// Default button callback of the error popup; reloads without a new login.
    /// </summary>
    void OnTerminate(INotification notification)
    {
        ReloadGame(false);
    }

    private void QuitApplication(INotification not)
    {
        UnityEngine.Debug.Log("Quit Application");
        Application.Quit();
    }

    /// <summary>
    /// Losing focus counts as a pause, so both Unity callbacks funnel into PauseGame; if both fire
    /// for one transition, the _paused check drops the second call.
    /// </summary>
    void OnApplicationFocus(bool focused)
    {
        PauseGame(!focused);
    }

    void OnApplicationPause(bool pause)
    {
        PauseGame(pause);
    }

    void PauseGame(bool pause)
    {
        UnityEngine.Debug.Log("[Game:b]APP PAUSE STATE = " + pause);

		// Ignored until OnAllInitialized has run, and whenever the state does not actually change.
		if (_paused == pause || _allInitialized == false) return;
		
		_paused = pause;

		UnityEngine.Debug.Log("device: pause");

		if (pause == false)
		{
			UnityEngine.Debug.Log("reset timescale");

			// While paused, timeScale 0 freezes scaled time, including the Time.deltaTime handed
			// to the updater and any WaitForSeconds delay.
			Time.timeScale = 1;

			if (_eventBus != null)
			{
				UnityEngine.Debug.Log("send gameresumedmessage");
				_eventBus.Publish(new GameResumedMessage(this));
			}

			new GameFocusChangeForegroundCommand().Execute();
			// Back after a long absence, the game starts afresh (OnTerminateGame).
			if (Time.realtimeSinceStartup - _absentTime > MaxAbsentSeconds)
			{
				// Example: paused at 100 s of real time and resumed at 2000 s gives 1900 s away,
				// above the 1800 s of MaxAbsentSeconds, so the game reloads.
				_eventBus.Publish(new TerminateGameMessage(this, TerminateError.AbsentTimeExceeded));
			}
		}
		else
		{
			UnityEngine.Debug.Log("set timescale 0");

			Time.timeScale = 0;

			if(_eventBus != null)
			{
				UnityEngine.Debug.Log("send gamepausedmessage");
				_eventBus.Publish(new GamePausedMessage(this));
			}

			// Real time since startup is used because it keeps running while timeScale is 0.
			_absentTime = Time.realtimeSinceStartup;
			new GameFocusChangeBackgroundCommand().Execute();
		}

		// Tracking
		ServiceLocator.Instance.GetService<TrackingManager>().OnApplicationPaused(pause);

		// Notifications
		if (pause)
			ServiceLocator.Instance.GetService<LocalNotificationManager>().ScheduleAll();
		else
			ServiceLocator.Instance.GetService<LocalNotificationManager>().CancelAll();
    }
}

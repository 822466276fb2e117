using System;

using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Alvario.Stonies.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Friends.Payment.Commands;

/// <summary>
/// Shows the friend-park UI while a visit subject is set and the own-park UI otherwise. Each frame
/// it updates a progress hint, the friend level bar and the finish button whenever the subject's
/// done-job count changes.
/// </summary>
internal class FriendVisitUi : ViewModelBehavior
{
    public GameObject FriendParkUi;
    public GameObject OwnParkUi;
    public FriendLevelBar FriendLevelBar;
    public GameObject FinishJobsButton;

    IFriendsUiSubject _subject;
    IFriendsManager _friends;

    /// <summary>
    /// -1 is below any real JobsDone, so the first Update after a subject is set always refreshes
    /// the hint.
    /// </summary>
    int _jobsDone = -1;

    public IFriendsUiSubject Subject
    {
        get { return _subject; }
        set
        {
            // Exactly one of the two panels is active: the friend panel when there is a subject,
            // the own-park panel when there is none.
            FriendParkUi.SetActive(value != null);
            OwnParkUi.SetActive(value == null);

            _subject = value;
            _jobsDone = -1;

            if (value != null && value.ViewOnly)
            {
                // Only view-only visits hide the button here. For other visits, Update sets it
                // from the remaining job count.
                FinishJobsButton.SetActive(false);
            }
        }
    }

    protected override void registerServices()
    {
        base.registerServices();
        _friends = _serviceLocator.GetService<IFriendsManager>();
    }

    protected override void Init()
    {
        base.Init();
        // Setting Subject to null at start shows the own-park UI.
        Subject = null;

        AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Park.ParkSwitchedMessage>(OnParkSwitched));
    }

    void Update()
    {
        if (Subject == null)
            return;

        // The count is polled every frame. The hint is rebuilt only when it changes, and never for
        // view-only visits.
        if (_jobsDone != _subject.JobsDone && !Subject.ViewOnly)
        {
            // The old "help_friend" hint is hidden first, so the new text with the current and
            // target counts replaces it.
            _bus.Publish(new HideHintMessage(this, "help_friend"));

            var hintConfig = new HintConfig(
                "help_friend", Loca.Get("hint_bless_stonies", "user", _subject.Friend.Name, "current", _subject.JobsDone.ToString(), "target", _subject.TotalJobs.ToString()),
                "strahlen", dontShowAgain: false, priority: HintPriority.Normal, lifeTime: 0f, hintPosition: HintManager.RenderTypes.Arbitrarily);
            _bus.Publish(new ShowHintMessage(this, hintConfig));

            _jobsDone = _subject.JobsDone;

            FriendLevelBar.Friend = Subject.Friend;
            // The finish button stays visible only while jobs remain. For example, 3 of 5 done
            // shows it, and 5 of 5 hides it.
            FinishJobsButton.SetActiveWithCheck(_jobsDone < _subject.TotalJobs);
        }
    }

    public void FinishJobs()
    {
        // Does nothing once every job is done. Otherwise it asks for confirmation and, if
        // confirmed, runs the purchase request for "complete_friend_jobs" through the payment
        // manager.
        if (_subject.JobsDone < _subject.TotalJobs)
        {
            var paymentManager = _serviceLocator.GetService<IPaymentManager>();
            var cmd = new CompleteFriendJobsRequest(_subject, paymentManager.GetBuyOption("complete_friend_jobs"));

            cmd.ShowConfirmationPopup(
                Loca.Get("popup_buy_help_friend_title"),
                Loca.Get("popup_buy_help_friend_content"),
                _ => paymentManager.ExecuteRequest(cmd),
                "berateradon",
                null,
                false);
        }
    }

    public void Leave()
    {
        // Leaving requires an active visit. GoBack runs before the subject is cleared, so the
        // visit still holds its state when returning.
        if (Subject == null)
            throw new InvalidOperationException();

        Subject.GoBack(false);
        Subject = null;
    }

    public void FocusJob()
    {
        Subject.FocusJob();
    }

    void OnParkSwitched(ParkSwitchedMessage obj)
    {
        // A switch to a foreign park takes the current visit from the friends manager. A switch
        // back to the own park clears it and removes the help hint.
        if (!obj.IsOwn)
        {
            Subject = _friends.Visits.GetVisitingFriend();
        }
        else
        {
            Subject = null;
            _bus.Publish(new HideHintMessage(this, "help_friend"));
        }
    }
}

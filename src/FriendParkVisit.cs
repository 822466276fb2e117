/*
 * Runs one visit to a friend's park. Execute shows a loading screen, asks over the message bus for
 * the friend's park, and once it is loaded spawns and activates helper tasks unless the visit is
 * view-only. The tasks are stored in _tasks, and their DoneChanged events keep the JobsDone count
 * current. GoBack starts a coroutine that switches back to the player's own park and raises
 * OnReturn. PayedJobsDone marks every open task done through UpdateJobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Util;

internal class FriendParkVisit : IFriendsUiSubject
{
    readonly IMessageBus _messageBus;

    readonly IInstanceManager _instanceManager;
    /// <summary>
    /// Stays an empty array until the friend park has loaded and tasks are spawned, and stays empty
    /// in view-only visits, so TotalJobs is 0 there.
    /// </summary>
    IFriendTask[] _tasks;
    /// <summary>
    /// Recounted from the tasks' Done flags in OnFriendTaskDone rather than incremented, so a task
    /// being marked undone also lowers it.
    /// </summary>
    int _jobsDone;
    bool _viewOnly;

    public FriendParkVisit(IFriend friend, IMessageBus messageBus, IInstanceManager instanceManager, bool viewOnly = false)
    {
        _messageBus = messageBus;
        _instanceManager = instanceManager;
        _tasks = new IFriendTask[0];
        Friend = friend;
        JobsDonePayed = false;
        _viewOnly = viewOnly;
    }

    #region IFriendsUiSubject implementation

    public bool ViewOnly
    {
        get { return _viewOnly; }
    }

    public bool JobsDonePayed { get; set; }

    public IFriend Friend { get; set; }

    public event FriendVisitReturn OnJobDone;

    protected virtual void OnOnJobDone(IFriendsUiSubject subject)
    {
        if (OnJobDone != null)
            OnJobDone(subject);
    }

    public event FriendVisitReturn OnReturn;

    protected virtual void OnOnReturn(IFriendsUiSubject subject)
    {
        if (OnReturn != null)
            OnReturn(subject);
    }

    #endregion

    public void Execute()
    {
        _messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this) { UserName = Friend.Name });

        // The callback runs once the park switch is done. Tasks are spawned only then, because
        // SpawnTasks reads the friend's entities from the instance manager.
        SwitchToFriendPark(() =>
        {
            if (!_viewOnly)
            {
                _tasks = SpawnTasks();
                foreach (var task in _tasks)
                {
                    task.Activate();
                }
            }
            _messageBus.Publish(new HideLoadingScreenMessage(this));
        });
    }

    public void GoBack(bool popupShown)
    {
        ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(SwitchToOwnPark(popupShown));

        // OnReturn is raised as soon as the coroutine is handed over, without waiting for the
        // own-park switch callback.
        OnOnReturn(this);
    }

    System.Collections.IEnumerator SwitchToOwnPark(bool popupShown)
    {
        // show loading screen
        _messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));

        // Two yielded frames separate showing the loading screen from the switch request, so the
        // screen has frames in which to appear.
        yield return null;

        yield return null;

        // show own park
        _messageBus.Publish(new SwitchToOwnParkMessage(this, () =>
        {
            _messageBus.Publish(new HideLoadingScreenMessage(this));
        }, 0f));
    }

    public void FocusJob()
    {
        // With no task open, or no tasks at all, nothing is focused.
        var firstOpen = _tasks.FirstOrDefault(each => !each.Done);
        if (firstOpen != null)
            firstOpen.Focus();
    }

    public void PayedJobsDone()
    {
        JobsDonePayed = true;
        // Passing TotalJobs as the target makes UpdateJobs mark every still-open task done. For
        // example, 5 tasks with 2 done gives a difference of 3.
        UpdateJobs(TotalJobs);
    }

    IFriendTask[] SpawnTasks()
    {
        _jobsDone = 0;
        // Every module that provides friend jobs on every entity of the friend's park is
        // collected, and all their potential jobs are pooled.
        var jobProviders = _instanceManager.Friend.EntityManager
            .GetEntities()
            .SelectMany((GameEntity each) => { return each.GetModules<IFriendJobProvider>(); })
            .ToArray();

        var potentialJobs = jobProviders.SelectMany((IFriendJobProvider each) => { return each.GetPotentialFriendJobs(); }).ToArray();

        var tasks = new IFriendTask[0];
        // With enough candidates, JobsSum distinct ones are picked at random. Otherwise GetClones
        // repeats the candidates to reach JobsSum.
        if (potentialJobs.Length >= Friend.JobsSum)
        {
            tasks = potentialJobs.GetRandomDistinctElements(Friend.JobsSum).ToArray();
        }
        else
        {
            tasks = GetClones(potentialJobs);
        }

        foreach (var task in tasks)
        {
            // Each task is subscribed for done changes and attached as a module to its own entity,
            // so it lives in the friend's park.
            task.DoneChanged += OnFriendTaskDone;
            task.Entity.AddModule(task);
        }

        return tasks;
    }

    IFriendTask[] GetClones(IFriendTask[] source)
    {
        if (source.Length == 0)
            return new IFriendTask[0];
        var tasks = new IFriendTask[Friend.JobsSum];
        for (int i = 0; i < tasks.Length; i++)
        {
            // Candidates are cycled round-robin. With JobsSum 5 and 2 candidates, indices
            // 0,1,0,1,0 are cloned, so each slot gets its own clone.
            tasks[i] = source[i % source.Length].Clone();
        }
        return tasks;
    }

    void OnFriendTaskDone(object sender, EventArgs e)
    {
        _jobsDone = _tasks.Count((IFriendTask each) => { return each.Done; });
        OnOnJobDone(this);
    }

    void SwitchToFriendPark(Action onSwitched)
    {
        _messageBus.Publish(new SwitchToFriendParkMessage(sender: this, userId: Friend.Id, callback: onSwitched));
    }

    public int TotalJobs
    {
        get { return _tasks.Length; }
    }

    public int JobsDone
    {
        get { return _jobsDone; }
    }

    internal void UpdateJobs(int jobsDone)
    {
        // The difference is the number of open tasks to flip to done. With 1 done and a target of
        // 3, the first two open tasks in array order are set done.
        var difference = jobsDone - _jobsDone;

        while (difference-- > 0)
        {
            _tasks.FirstOrDefault(each => !each.Done).Done = true;
        }

        while (difference++ > 0)
        {
            _tasks.FirstOrDefault(each => each.Done).Done = false;
        }
    }
}

/*
 * Keeps the story task templates fetched from the server alongside the player's per-task state,
 * and gives each player entry a task evaluator so that completions are detected. User data
 * arriving on the message bus supplies the player entries. InitializeSelf then requests the
 * templates, and the response handler adds entries for templates the player has no state for,
 * sorts them, wires their evaluators and replays completions that were already met. When an
 * evaluator reports fulfilment, OnStoryTaskDone runs the done command, and for EvoLevel rewards it
 * shows a popup and publishes NewEpochReachedMessage. Templates and player entries are both trees,
 * searched depth first by id or by evaluator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks.Tasks;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.StoryTasks.Commands;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.StoryTasks {

public class StoryTaskManager : InitializableService, IStoryTaskManager {

    private ITaskFactory _taskFactory;

    private IBackendNotificationManager _notifications;

    private IPaymentManager _payment;

    private IBalanceProvider _balance;

    /// <summary>
    /// Template trees from the server response; null until that response arrives and null again
    /// after DeInitializeSelf.
    /// </summary>
    private List<IStoryTask> _storyTasks;

    /// <summary>
    /// Top-level player entries sorted by StoryTaskId; set from user data, extended with entries
    /// for templates the player has no state for, and cleared on deinitialize.
    /// </summary>
    private List<VOUserStoryTask> _userStoryTasks;

    private StoryTaskService _service;

    public StoryTaskManager(IMessageBus messageBus, StoryTaskService service, IBackendNotificationManager notifications,
        ITaskFactory taskFactory, IPaymentManager payment, IRewardManager rewards) : base(messageBus) {

        // User data must arrive before the template response, because OnGetStoryTasks extends and
        // sorts the list this handler stores.
        messageBus.Subscribe<UserDataReceivedMessage> (OnUserReceived);

        _service = service;

        _taskFactory = taskFactory;
        _notifications = notifications;
        _payment = payment;
        _balance = ServiceLocator.Instance.GetService<IBalanceProvider> ();

        // A composite task's params hold its sub task ids joined by ';', as built in InitUserTask.
        // The evaluator's target is the number of ids, so "a;b;c" gives 3. Progress counts how
        // many of them are done, and the task re-evaluates whenever one of them is reported done.
        _taskFactory.AddTaskCreationHandler ("composite", (taskParams, startCount, active) => {
            
            string[] tasks = taskParams["tasks"].Split (';');

            CountingTask task = new CountingTask (
                tasks.Length, 
                startCount, 
                active,
                new FinishStoryTasksProgress(this, tasks));

            task.AddTrigger (new FinishStoryTasksTrigger (messageBus, tasks));

            return task;

        });

        // A StoryTask reward unlocks the story task named by its story_task_id param: the entry is
        // marked active and its evaluator is initialized with true so it takes a fresh start
        // count. An unknown id only logs a warning.
        rewards.AddRewardHandler (RewardType.StoryTask, (rewardParams) => {

            VOUserStoryTask Task = GetUserStoryTaskById (_userStoryTasks, rewardParams ["story_task_id"]);

            if (Task == null) {
                Logger.Log ("userTask not found: " + rewardParams ["story_task_id"], LogLevel.Warning);
            } else {
                Task.Active = true;
                Task.TaskEvaluator.Initialize (true);
            }

        });
    }

    public override int PriorityNum {
        get {
            return 9;
        }
    }

    protected override void InitializeSelf () {
        // Handlers are attached before the request is queued so the response cannot be missed;
        // DeInitializeSelf detaches the same pair.
        _service.getStoryTasks.OnComplete += OnGetStoryTasks;
        _service.getStoryTasks.OnError += OnError;

        _service.GetStoryTasks ();
    }

    protected override void DeInitializeSelf () {
        _service.getStoryTasks.OnComplete -= OnGetStoryTasks;
        _service.getStoryTasks.OnError -= OnError;

        // Evaluators are told Done before the lists are dropped; for Task-based evaluators this
        // removes their triggers from the bus.
        if (_userStoryTasks != null) {
            DeInitializeAllStoryTasks (_userStoryTasks);
        }
        
        _userStoryTasks = null;
        _storyTasks = null;
    }

    public IEnumerable<VOStoryTask> GetStoryTasks () {
        return _storyTasks.Cast<VOStoryTask> ();
    }

    /// <summary>
    /// Searches the whole player tree, so sub tasks count too; an id with no entry reports not
    /// done.
    /// </summary>
    public bool IsStoryTaskDone (string storyTaskId) {

        VOUserStoryTask userTask = GetUserStoryTaskById (_userStoryTasks, storyTaskId);

        return userTask != null && userTask.IsFinished;
    }

    /// <summary>
    /// True only for an unlocked entry without a finished time; unknown ids give false.
    /// </summary>
    public bool IsStoryTaskActive (string storyTaskId) {

        VOUserStoryTask userTask = GetUserStoryTaskById (_userStoryTasks, storyTaskId);

        return userTask != null && userTask.Active && !userTask.IsFinished;
    }

    /// <summary>
    /// Returns null while templates are not loaded, or when no template in any tree has this id.
    /// </summary>
    public IStoryTask GetStoryTaskById (string storyTaskID) {

        if (_storyTasks != null) {
            return GetStoryTask (_storyTasks, storyTaskID);
        }

        return null;
    }

    /// <summary>
    /// Handles evaluator fulfilment and is also called directly by ValidateUserTaskDone. The entry
    /// is matched by evaluator reference, not by id, so an evaluator not created in InitUserTask is
    /// ignored.
    /// </summary>
    public void OnStoryTaskDone (object sender, TaskEventArgs e) {
        VOUserStoryTask task = GetUserStoryTaskByEvaluator (_userStoryTasks, e.Task);

        if (task != null) {

            StoryTaskDoneCommand command = new StoryTaskDoneCommand (task);
            command.Execute ();

            if (task.TaskTemplate.Rewards != null) {
                if (task.TaskTemplate.Rewards.Any (reward => reward.Type == RewardType.EvoLevel)) {

                    ShowNewEpochUnlockedNotification ();

                    // IndexOf only searches the top level: the first top-level entry yields 0 + 2
                    // = 2, while a nested entry gives -1 + 2 = 1.
                    int taskIndex = _userStoryTasks.IndexOf (task);

                    _bus.Publish<NewEpochReachedMessage> (new NewEpochReachedMessage (this, task, taskIndex + 2));
                }
            }
        }
    }

    /// <summary>
    /// Searches depth first: each node's own id is checked before its sub tasks, and the first
    /// match in list order wins.
    /// </summary>
    private IStoryTask GetStoryTask (IEnumerable<IStoryTask> tasks, string id) {

        IStoryTask storyTask = null;

        foreach (IStoryTask task in tasks) {
            if (task.Id == id) {
                storyTask = task;
                break;
            } else if (task.SubTasks != null) {

                storyTask = GetStoryTask (task.SubTasks, id);

                if (storyTask != null) {
                    break;
                }
            }
        }

        return storyTask;

    }

    /// <summary>
    /// Collects the rewards of the given tasks and all their descendants into one list, leaving out
    /// StoryTask and EvoLevel rewards. The recursion passes the same list down, so every level
    /// appends to a single result.
    /// </summary>
    private List<IReward> GetSubTasksRewards (IEnumerable<IStoryTask> tasks, List<IReward> rewards = null) {

        if (rewards == null) {
            rewards = new List<IReward> ();
        }

        foreach (IStoryTask task in tasks) {
            
            if (task.Rewards != null) {
                foreach (IReward reward in task.Rewards) {
                    if (reward.Type != RewardType.StoryTask && reward.Type != RewardType.EvoLevel) {
                        rewards.Add (reward);
                    }
                }
            }

            if (task.SubTasks != null) {
                GetSubTasksRewards (task.SubTasks, rewards);
            }
        }
            

        return rewards;
    }

    public IEnumerable<VOUserStoryTask> GetUserStoryTasks () {
        return _userStoryTasks;
    }

    /// <summary>
    /// Matches by reference equality on the evaluator, recursing into sub task entries depth first.
    /// </summary>
    private VOUserStoryTask GetUserStoryTaskByEvaluator (IEnumerable<VOUserStoryTask> tasks, ITask evaluator) {
        VOUserStoryTask task = null;

        foreach (VOUserStoryTask Task in tasks) {
            if (Task.TaskEvaluator == evaluator) {
                task = Task;
                break;
            } else if (Task.Tasks != null) {
                
                task = GetUserStoryTaskByEvaluator (Task.Tasks, evaluator);

                if (task != null) {
                    break;
                }
            }
        }

        return task;
    }

    /// <summary>
    /// Uses the same depth-first order as GetStoryTask, but over player entries and compared by
    /// StoryTaskId.
    /// </summary>
    private VOUserStoryTask GetUserStoryTaskById (IEnumerable<VOUserStoryTask> tasks, string id) {
        VOUserStoryTask task = null;

        foreach (VOUserStoryTask Task in tasks) {
            if (Task.StoryTaskId == id) {
                task = Task;
                break;
            } else if (Task.Tasks != null) {

                task = GetUserStoryTaskById (Task.Tasks, id);

                if (task != null) {
                    break;
                }
            }
        }

        return task;
    }

    /// <summary>
    /// Only leaf entries get Done called; an entry with sub tasks is recursed into, and its own
    /// evaluator is left as it is.
    /// </summary>
    private void DeInitializeAllStoryTasks(IEnumerable<VOUserStoryTask> tasks) {
        foreach (VOUserStoryTask Task in tasks) {
            if (Task.Tasks != null) {
                DeInitializeAllStoryTasks (Task.Tasks);
            } else if (Task.TaskEvaluator != null) {
                Task.TaskEvaluator.Done ();
            }
        }
    }

    /// <summary>
    /// The OK button has no callback; the second button opens the story task window via
    /// _OpenStoryTaskWindow.
    /// </summary>
    public void ShowNewEpochUnlockedNotification () {

        _bus.Publish(
            new ShowPopupMessage(this, 
                new NotificationConfig(typeof(NewEpochUnlockedNotification), 
                    new NotificationButton[] {
                        new NotificationButton(Services.Loca.Get("alert_button_ok"), null),
                        new NotificationButton(Services.Loca.Get("alert_button_goto_epochview"), _OpenStoryTaskWindow)
                    }, new NewEpochUnlockedNotifcationData(this))));
    }

    void _OpenStoryTaskWindow(INotification msg) {
        _bus.Publish(new Navigate(this, typeof(StoryTaskWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
    }

    private void OnUserReceived (UserDataReceivedMessage message) {

        // Sorting by id fixes the order used for the epoch index in OnStoryTaskDone; string
        // ordering puts "10" before "2".
        _userStoryTasks = message.UserData.StoryTasks.OrderBy (e => e.StoryTaskId).ToList ();
    }

    private void OnGetStoryTasks (GetStoryTasksResponse response) {
        _storyTasks = response.Templates.Cast<IStoryTask>().ToList();

        // Missing entries are appended at the end, so the list is sorted again afterwards.
        CreateMissingUserTasks ();

        _userStoryTasks = _userStoryTasks.OrderBy (e => e.StoryTaskId).ToList ();

        // Evaluators for all entries are built in a first pass and completions are replayed in a
        // second, so no replay runs against a partly wired tree.
        foreach (VOUserStoryTask task in _userStoryTasks) {
            InitUserTask (task);
        }

        foreach (VOUserStoryTask userTask in _userStoryTasks) {
            ValidateUserTaskDone (userTask);
        }

        // The manager is marked initialized only after the replay, and then listeners are told the
        // templates are available.
        IsInitializedSelf = true;

        _bus.Publish (new StoryTasksReceivedMessage (this));

    }

    /// <summary>
    /// Only top-level templates are checked. A missing one is added with its whole sub tree built
    /// from the template, inactive and unfinished.
    /// </summary>
    private void CreateMissingUserTasks () {

        foreach (VOStoryTask task in _storyTasks) {
            if (!_userStoryTasks.Any (e => e.StoryTaskId == task.Id)) {
                _userStoryTasks.Add (VOUserStoryTask.CreateFromTemplate (task));
            }
        }
    }

    /// <summary>
    /// A template with this entry's id must exist in the loaded trees, since its Type and Params
    /// are read without a null check.
    /// </summary>
    private void InitUserTask (VOUserStoryTask task) {
        
        IStoryTask templateTask = GetStoryTask (_storyTasks, task.StoryTaskId);

        task.TaskTemplate = templateTask;

        ITask evaluator = null;

        Dictionary<string, string> taskParams;

        // Composite params are rebuilt from the template's sub tasks rather than taken from
        // Params, so sub tasks "a" and "b" give tasks "a;b" and amount "2". At least one sub task
        // is expected, because the trailing separator is always removed.
        if (templateTask.Type == "composite") {

            System.Text.StringBuilder taskIds=new System.Text.StringBuilder();

            foreach (IStoryTask subTask in templateTask.SubTasks) {
                taskIds.Append (subTask.Id);
                taskIds.Append (";");
            }
            taskIds.Remove (taskIds.Length - 1, 1);

            taskParams = new Dictionary<string, string> ();
            taskParams.Add ("tasks", taskIds.ToString ());
            taskParams.Add ("amount", templateTask.SubTasks.Count().ToString());

        } else {
            taskParams = templateTask.Params;
        }

        // Finished entries get an evaluator that already counts as complete and is not subscribed,
        // so loading never re-runs their completion. Open entries resume from their saved start
        // count and active flag.
        if (task.IsFinished) {
            evaluator = _taskFactory.CreateFinishedTask (templateTask.Type, taskParams);
        } else {
            evaluator = _taskFactory.CreateTask (templateTask.Type, taskParams, task.StartCount, task.Active);
            evaluator.OnTaskFullfilled += OnStoryTaskDone;
        }
        
        task.TaskEvaluator = evaluator;

        if (task.Tasks != null) {
            foreach (VOUserStoryTask subTask in task.Tasks) {
                InitUserTask (subTask);
            }
        }
    }

    /// <summary>
    /// Replays completions that were already met at load: only an active evaluator that reports
    /// finished leads to OnStoryTaskDone. An inactive evaluator, such as FinishedTask, is skipped.
    /// </summary>
    private void ValidateUserTaskDone (VOUserStoryTask task) {
        if (task.TaskEvaluator.IsActive && task.TaskEvaluator.IsFinished) {
            OnStoryTaskDone (this, new TaskEventArgs (task.TaskEvaluator));
        }

        if (task.Tasks != null) {
            foreach (VOUserStoryTask subTask in task.Tasks) {
                ValidateUserTaskDone (subTask);
            }
        }
    }

    private void OnError (WebError error) {

    }

    /// <summary>
    /// Walks the templates in id order. For a matching id it returns the UnlockObject rewards of
    /// the template just before it (none for the first) plus the UnlockObject rewards found in the
    /// matched template's sub task trees, not in the template itself. With ids e1 and e2, asking
    /// for e2 combines e1's unlocks with those under e2. Returns null for an unknown id.
    /// </summary>
    public IEnumerable<IReward> GetEpochUnlocks(string storyTaskId) {

        IStoryTask previousTask = null;

        foreach (IStoryTask task in _storyTasks.OrderBy(s => s.Id)) {

            if (task.Id == storyTaskId) {
                return (previousTask != null ? previousTask.Rewards.Cast<IReward> () : Enumerable.Empty<IReward> ()).Where (r => r.Type == RewardType.UnlockObject)
                    .Concat (GetSubTasksRewards (task.SubTasks).Where (r => r.Type == RewardType.UnlockObject));
            }

            previousTask = task;
        }

        return null;
    }

    /// <summary>
    /// Returns the Product and Employee rewards of the template with this top-level id, or null if
    /// none matches.
    /// </summary>
    public IEnumerable<IReward> GetEpochRewards (string storyTaskId) {

        foreach (IStoryTask task in _storyTasks.OrderBy (s => s.Id)) {

            if (task.Id == storyTaskId) {
                return task.Rewards.Where (r => r.Type == RewardType.Product || r.Type == RewardType.Employee).Cast<IReward> ();
            }
        }

        return null;
    }
}
}

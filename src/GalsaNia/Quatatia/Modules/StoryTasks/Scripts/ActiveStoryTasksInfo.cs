/*
 * Keeps one ActiveStoryTaskViewModel under ContentContainer for each active leaf story task, keyed
 * by StoryTaskId. Nothing is built until a StoryTasksReceivedMessage has arrived. After that, the
 * list is refreshed on that message, on a finished task and on the end of the tutorial. Refreshing
 * only adds views for tasks not yet shown. A view is removed only when its task is reported done.
 * Deinitializing the app destroys every view, empties the map and waits again for tasks to be
 * received.
 */
namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    using System.Collections.Generic;
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
    using GalsaNia.Quatatia.Modules.Tutorial.Messages;
    using UnityEngine;
    using UnityEngine.UI;

    public class ActiveStoryTasksInfo : ViewModelBehavior
    {
        public GameObject StoryTaskPrefab;

        public LayoutGroup ContentContainer;

        /// <summary>
        /// Maps StoryTaskId to the view showing that task.
        /// </summary>
        private Dictionary<string, ActiveStoryTaskViewModel> _activeTasks = new Dictionary<string, ActiveStoryTaskViewModel>();
        private IStoryTaskManager _manager;
        private bool _storyTasksReceived;

        protected override void registerServices()
        {
            base.registerServices();

            // The manager is fetched here and used in every refresh.
            _manager = _serviceLocator.GetService<IStoryTaskManager>();
        }

        public override void OnAwake()
        {
            base.OnAwake();

            _bus.Subscribe<StoryTasksReceivedMessage>(OnTasksReceived);
            _bus.Subscribe<StoryTaskDoneMessage>(OnTaskDone);
            _bus.Subscribe<TutorialFinishedMessage>(OnTutorialFinished);
            _bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);
        }

        private void OnDeInitializeApp(DeInitializeApplicationMessage message)
        {
            this.ContentContainer.transform.DestroyChildren();
            _activeTasks.Clear();

            // Reset so no refresh builds views until tasks are received again.
            _storyTasksReceived = false;
        }

        private void OnTasksReceived(StoryTasksReceivedMessage message)
        {
            _storyTasksReceived = true;
            RefreshActiveTasks();
        }

        private void OnTaskDone(StoryTaskDoneMessage message)
        {
            var id = message.Task.Id;
            // The finished task's view is removed before the refresh, so the refresh can add
            // whatever task becomes active next.
            if (_activeTasks.ContainsKey(id) && _activeTasks[id] != null)
            {
                Destroy(_activeTasks[id].gameObject);
                _activeTasks.Remove(id);
            }

            RefreshActiveTasks();
        }

        private void OnTutorialFinished(TutorialFinishedMessage message)
        {
            RefreshActiveTasks();
        }

        private void RefreshActiveTasks()
        {
            // The manager's tasks are not read until they have been received.
            if (!_storyTasksReceived)
            {
                return;
            }

            var activeTasks = new List<VOUserStoryTask>();
            GetActiveTasks(_manager.GetUserStoryTasks(), activeTasks);

            foreach (var task in activeTasks)
            {
                // Tasks of type "evolevelWait" never get a view.
                if (string.Equals(task.TaskTemplate.Type, "evolevelWait"))
                {
                    continue;
                }

                // Tasks already shown keep their view; this pass only adds.
                if (!_activeTasks.ContainsKey(task.StoryTaskId))
                {
                    var go = Instantiate(this.StoryTaskPrefab);
                    // Passing false keeps the prefab's local layout values instead of its world
                    // position.
                    go.transform.SetParent(this.ContentContainer.transform, false);
                    var vm = go.GetComponent<ActiveStoryTaskViewModel>();
                    // Assigning the task subscribes the view to progress and opens it.
                    vm.StoryTask = task;
                    _activeTasks.Add(task.StoryTaskId, vm);
                }
            }
        }

        /// <summary>
        /// Collects active leaves depth-first. Inactive or finished tasks are skipped together with
        /// all their sub-tasks, and a task with sub-tasks is replaced by its own active leaves. For
        /// an active epoch with sub-tasks A (finished) and B (active, no sub-tasks), only B is
        /// added.
        /// </summary>
        private void GetActiveTasks(IEnumerable<VOUserStoryTask> tasks, List<VOUserStoryTask> activeTasks)
        {
            foreach (var task in tasks)
            {
                if (task.Active == false || task.IsFinished)
                {
                    continue;
                }

                if (task.Tasks != null)
                {
                    GetActiveTasks(task.Tasks, activeTasks);
                }
                else
                {
                    activeTasks.Add(task);
                }
            }
        }
    }
}

/*
 * Three task pieces: TaskEventArgs carries one task to event handlers; CountingTask hands both its
 * progress and its initial start count to the ITaskProgress it was built with; WaitForEpochTask
 * keeps its target and start as whole epochs and reads a game constant on each evaluation, through
 * the constants service it fetched once from the ServiceLocator when built.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks
{

    public class TaskEventArgs : EventArgs {

        public TaskEventArgs (ITask task) {
            this.Task = task;
        }

        public ITask Task { get; set; }
    }
    
    public class CountingTask : Task {
        private ITaskProgress _progressor;
        /// <summary>
        /// The progressor is stored without a check, and both overrides call it, so it must not be
        /// null.
        /// </summary>
        public CountingTask (float target, float startCount, bool active, ITaskProgress progressor) 
                                 : base(target, startCount, active) {
            _progressor = progressor;

        }

        protected override float Evaluate () {
            return _progressor.CalcProgress ();
        }

        protected override float CalcInitialStartCount () {
            return _progressor.CalcStartCount ();
        }
    }

    public class WaitForEpochTask : Task {
        public int TargetEpoch;
        public int TaskEpoch;
        private readonly IGameConstants _gameConstants;

        public WaitForEpochTask (float target, float startCount, bool active) : base(target, startCount, active) {
            // The cast truncates toward zero: a target of 3.7 becomes epoch 3, and -0.5 becomes 0.
            TargetEpoch = (int) target;
            TaskEpoch = (int) startCount;
            _gameConstants = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IGameConstants> ();
        }

        protected override float CalcInitialStartCount () {
            return TaskEpoch;
        }

        protected override float Evaluate () {

            // The result adds the "evolevel_client_max" constant to the task's start epoch;
            // TargetEpoch plays no part here.
            return TaskEpoch + _gameConstants.GetNumber ("evolevel_client_max");
        }
    }
}

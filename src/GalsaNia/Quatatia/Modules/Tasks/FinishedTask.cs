/*
 * Evaluates a task that is already complete: it reports finished and inactive, and its progress
 * text shows the target on both sides, so target 3 gives "3/3". It keeps no triggers, so Done does
 * nothing, and the class itself never raises its progress or fulfilment events.
 */
using System;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Tasks {

    public class FinishedTask : ITask {

        public FinishedTask (float target) {
            _target = target;
        }

        private float _target;

        public float Target {
            get {
                return _target;
            }
        }

        public event TaskProgress OnTaskProgress;

        public event TaskFullfilled OnTaskFullfilled;

        public void AddTrigger (ITaskTrigger trigger) {
            throw new System.NotImplementedException ();
        }

        /// <summary>
        /// There is nothing to release, because no triggers are kept.
        /// </summary>
        public void Done () {}

        public void UpdateProgress (float newProgress) {
            throw new System.NotImplementedException ();
        }

        public void DoAction () {
            throw new System.NotImplementedException ();
        }

        public System.Collections.Generic.Dictionary<string, string> TaskParams {
            get {
                throw new System.NotImplementedException ();
            }
            set {
                throw new System.NotImplementedException ();
            }
        }

        public DoTaskAction Action {
            get {
                throw new System.NotImplementedException ();
            }
            set {
                throw new System.NotImplementedException ();
            }
        }

        public float CurrentProgress {
            get {
                throw new System.NotImplementedException ();
            }
        }

        /// <summary>
        /// Uses Target for both numbers, since no progress is tracked.
        /// </summary>
        public string ProgressText {
            get {
                return Target + "/" + Target;
            }
        }

        /// <summary>
        /// Always true, so any completion check sees this task as done.
        /// </summary>
        public bool IsFinished {
            get {
                return true;
            }
        }

        public float ProgressPercent {
            get {
                throw new System.NotImplementedException ();
            }
        }

        public TaskIconProvider.ITaskIconProvider IconProvider { get; set; }

        public void Initialize (bool calcStartCount = false) {
            throw new System.NotImplementedException ();
        }

        /// <summary>
        /// Reporting inactive makes StoryTaskManager.ValidateUserTaskDone skip it, so a stored
        /// completion is not replayed.
        /// </summary>
        public bool IsActive {
            get {
                return false;
            }
        }
    }
}

/*
 * Serves as the base for task evaluators that compare an absolute progress value against a target
 * shifted by a start count. Subclasses supply the value through Evaluate and the baseline through
 * CalcInitialStartCount. Registered triggers make an active task re-evaluate, and UpdateProgress
 * raises the progress and fulfilment events. Done tears down the triggers and freezes the task as
 * complete.
 */
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using System.Collections.Generic;
using System;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public abstract class Task : ITask
    {
        public event TaskProgress OnTaskProgress;
        public event TaskFullfilled OnTaskFullfilled;

        private float _target;
        private float _startCount;
        private bool _active;
        private float _currentProgress;

        private List<ITaskTrigger> _triggerList;

        protected abstract float CalcInitialStartCount();
        protected abstract float Evaluate();

        public Task(float target, float startCount, bool active)
        {
            _target = target;
            _startCount = startCount;
            _currentProgress = 0;
            _triggerList = new List<ITaskTrigger>();
            _active = active;
        }

        public Dictionary<string, string> TaskParams { get; set; }

        public string ProgressText
        {
            // Shows progress above the start count: at 15 with start 12 and target 5 it reads
            // "3/5".
            get { return (_currentProgress - _startCount) + "/" + _target; }
        }

        public float Target
        {
            get { return _target; }
        }

        /// <summary>
        /// Uses progress relative to the start count, and divides by a zero target if
        /// one is configured.
        /// </summary>
        public float ProgressPercent
        {
            get { return (CurrentProgress - _startCount) / Target; }
        }

        public DoTaskAction Action { get; set; }

        public bool IsActive
        {
            get { return _active; }
        }

        public float CurrentProgress
        {
            get { return _currentProgress; }
        }

        public bool IsFinished
        {
            // A task is finished once progress reaches target plus start count, so target 5 with
            // start count 12 finishes at 17, when ProgressText reads "5/5".
            get { return _currentProgress >= _target + _startCount; }
        }

        public ITaskIconProvider IconProvider { get; set; }

        /// <summary>
        /// Activates the task even if it was inactive, optionally replaces the start count with the
        /// subclass baseline, then evaluates once so that a goal already met fires fulfilment right
        /// away.
        /// </summary>
        public void Initialize(bool calcStartCount = false)
        {
            _active = true;

            if (calcStartCount)
            {
                _startCount = CalcInitialStartCount();
            }

            var evaluate = Evaluate();
            UpdateProgress(evaluate);
        }

        public void AddTrigger(ITaskTrigger trigger)
        {
            // The trigger's callback is overwritten, so a trigger reports only to the last task it
            // was added to.
            trigger.OnTrigger = OnTrigger;
            _triggerList.Add(trigger);
        }

        public void Done()
        {
            foreach(var trigger in _triggerList)
            {
                trigger.Remove();
            }
            _triggerList.Clear();

            // Progress is set directly, so no progress or fulfilment event fires here; the task
            // then reads as finished and inactive.
            _currentProgress = _target + _startCount;
            _active = false;
        }

        private void OnTrigger()
        {
            if (_active)
            {
                var evaluate = Evaluate();
                UpdateProgress(evaluate);
            }
        }

        public void UpdateProgress(float newProgress)
        {
            // Progress events fire only on change, but fulfilment fires on every call while the
            // threshold is met, so repeated triggers on an active, finished task raise it again.
            if (newProgress != _currentProgress)
            {
                _currentProgress = newProgress;
                FireProgress();
            }

            if (_currentProgress >= _target + _startCount)
            {
                FireFulfilled();
            }
        }

        private void FireFulfilled()
        {
            if (OnTaskFullfilled != null)
            {
                OnTaskFullfilled(this, new TaskEventArgs(this));
            }
        }

        private void FireProgress()
        {
            if (OnTaskProgress != null)
            {
                OnTaskProgress(this, new TaskEventArgs(this));
            }
        }

        public void DoAction()
        {
            if (Action != null)
            {
                Action(this);
            }
        }
    }
}

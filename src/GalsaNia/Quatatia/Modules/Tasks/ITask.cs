/*
 * Core task contracts. A task tracks progress toward a float target, raises progress and
 * fulfilment events, and runs a settable action. A factory creates tasks by type string using
 * registered creation handlers and stats. Stats link a stat field to a task type, and progress
 * calculators compute current and start counts.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public delegate void TaskProgress (object sender, TaskEventArgs args);
    public delegate void TaskFullfilled (object sender, TaskEventArgs args);
    /// <summary>
    /// Type of the settable Action property; receives the task itself.
    /// </summary>
    public delegate void DoTaskAction (ITask task);
    /// <summary>
    /// Same parameters as ITaskFactory.CreateTask minus the task type string, which
    /// AddTaskCreationHandler pairs with the handler.
    /// </summary>
    public delegate ITask CreateTaskHandler(Dictionary<string, string> taskParams, float startCount, bool active);

    public interface ITask
    {
        event TaskProgress OnTaskProgress;

        event TaskFullfilled OnTaskFullfilled;


        void AddTrigger(ITaskTrigger trigger);
        void Done ();
        void UpdateProgress(float newProgress);
        void DoAction();
        /// <summary>
        /// calcStartCount defaults to false, so a plain Initialize() call leaves that flag off.
        /// </summary>
        void Initialize(bool calcStartCount = false);

        Dictionary<string, string> TaskParams { get; set; }

        DoTaskAction Action { get; set; }

        float CurrentProgress { get; }
        string ProgressText { get; }
        float Target { get; }
        bool IsFinished { get; }
        float ProgressPercent { get; }
        bool IsActive { get; }

        ITaskIconProvider IconProvider { get; set; }
    }


    /// <summary>
    /// Creates tasks, both running and already finished, from a type string and parameters.
    /// </summary>
    public interface ITaskFactory
    {
        void AddTaskCreationHandler(string task, CreateTaskHandler handler);
        void AddTaskStat(ITaskStat stat);

        ITask CreateTask( string taskType, Dictionary<string, string> taskParams, float startCount, bool active);

        /// <summary>
        /// Takes no start count or active flag, unlike CreateTask.
        /// </summary>
        ITask CreateFinishedTask(string taskType, Dictionary<string, string> taskParams);
    }

    /// <summary>
    /// Pairs a stat field name with a task type.
    /// </summary>
    public interface ITaskStat
    {
        string StatField { get; }
        string TaskType { get; }
    }

    /// <summary>
    /// Computes current progress and a start count, both as floats.
    /// </summary>
    public interface ITaskProgress
    {
        float CalcProgress();
        float CalcStartCount();
    }
}

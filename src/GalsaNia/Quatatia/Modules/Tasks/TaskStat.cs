/*
 * Pairs a task type with the statistic field that measures its progress. Both values are set only
 * in the constructor, and TaskFactory keys its fallback table by TaskType.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskStat : ITaskStat
    {
        public TaskStat(string taskType, string statField)
        {
            TaskType = taskType;
            StatField = statField;
        }

        #region ITaskStat

        public string TaskType
        {
            get;
            private set;
        }

        public string StatField
        {
            get;
            private set;
        }

        #endregion ITaskStat
    }
}

/*
 * Helpers for task strings: one reads a numeric target from the last colon-separated part, and the
 * other builds localized task text.
 */
using System;
using System.Linq;

using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public static class TaskUtils
    {
        public static float GetTarget(string task)
        {
            string[] split = task.Split(new Char[] { ':' });
            var splitLenght = split.Count();

            if (splitLenght > 0)
            {
                // For "a:b:12", this returns 12. A string with no colon is parsed whole, and
                // float.Parse throws if the last part is not numeric.
                return float.Parse(split[splitLenght - 1]);
            }

            return 0;
        }

        public static string GetTaskText(string taskName, ITask task)
        {
            // Looks up "task_<taskName>" and passes the task's Target as the "amount" argument.
            return Loca.Get("task_" + taskName, new string[] { "amount", task.Target + string.Empty });
        }
    }
}

/*
 * Shows an employee's experience as a bar between the current and next level thresholds.
 */
using GalsaNia.Quatatia.Modules.Experience;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts {
    public class EmployeeXpBar : MonoBehaviour {
        public ProgressBar XpBar;

        /// <summary>
        /// Hidden when there is no upper level. Otherwise, for example, lower 100, upper 250 and
        /// current 175 put the bar halfway.
        /// </summary>
        public void UpdateProgress(IExperienceInfo experience, IExperienceLevelInfo lower, IExperienceLevelInfo upper) {
            bool hasLimit = (upper != null);

            XpBar.gameObject.SetActive(hasLimit);
            if (hasLimit) {
                XpBar.MinAmount = lower.Experience;
                XpBar.MaxAmount = upper.Experience;
                XpBar.CurrentAmount = experience.Current;
            }
        }
    }
}

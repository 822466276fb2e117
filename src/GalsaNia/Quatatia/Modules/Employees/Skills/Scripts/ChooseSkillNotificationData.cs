/*
 * Carries the popup's standard notification settings plus the employee whose points are spent and
 * the skill templates offered, one list entry per template.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.Scripts
{
    public class ChooseSkillNotificationData : INotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }

        public IEmployee Employee { get; set; }
        public IEnumerable<VOSkillTemplate> SkillTemplates { get; set; }
    }
}

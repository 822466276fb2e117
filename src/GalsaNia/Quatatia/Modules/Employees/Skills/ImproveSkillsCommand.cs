/*
 * Applies a set of changed skill levels to one employee. A skill the employee already has gets the
 * new level, and a missing one is created from its template's skill type and added. After that the
 * command spends the given experience points and publishes EmployeeSkilledMessage. It also records
 * each changed skill's template id and level, which AddTransferData sends with the employee's id
 * under "changed_skills".
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Experience;

namespace GalsaNia.Quatatia.Modules.Employees.Skills {
    /// <summary>
    /// One entry of the transfer payload: a skill template id and its new level.
    /// </summary>
    public class SkillTransferData {
        public string Id { get; set; }
        public int Level { get; set; }
    }

    public class ImproveSkillsCommand : AbstractCommand {

        private IEnumerable<ISkill> _changedSkills;
        private List<SkillTransferData> _updateData;
        private EmployeeDataProvider _employee;
        private uint _usedPoints;

        public ImproveSkillsCommand(IEnumerable<ISkill> changedSkills, EmployeeDataProvider employee, uint usedPoints) {
            _changedSkills = changedSkills;
            _employee = employee;
            _usedPoints = usedPoints;
        }

        protected override void ExecuteCommand() {
            _updateData = new List<SkillTransferData>();
            foreach (ISkill changedSkill in _changedSkills) {
                // Matches by template reference, so a changed skill must share the same template
                // object as the employee's skill.
                ISkill currentSkill = _employee.Data.Skills.FirstOrDefault(e => e.Template == changedSkill.Template);

                if (currentSkill != null) {
                    currentSkill.Level = changedSkill.Level;
                } else {
                    currentSkill = SkillType.CreateSkillBySkillType(changedSkill.Template.skill_type);
                    currentSkill.Template = changedSkill.Template;
                    currentSkill.Level = changedSkill.Level;
                    _employee.Data.AddSkill(currentSkill);
                }
                // Records the level from the changed skill, which is also the level just applied.
                _updateData.Add(new SkillTransferData {Id = changedSkill.Template.Id, Level = changedSkill.Level});
            }

            // Points are spent only after all skills are applied, and before listeners hear of the
            // change.
            _employee.Owner.GetModule<ExperienceModule>().Use(_usedPoints);
            _messageBus.Publish(new EmployeeSkilledMessage(_employee, this));
        }

        /// <summary>
        /// _updateData is filled only by ExecuteCommand.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("instance_id", _employee.Id);
            data.Add("changed_skills", _updateData);
        }

        public override string CommandName {
            get { return "improveSkills"; }
        }
    }
}

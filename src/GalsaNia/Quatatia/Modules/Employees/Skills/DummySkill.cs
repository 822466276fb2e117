/*
 * An ISkill with no effect: activation does nothing and the bonus is 0. It only stores level, buff
 * and template and builds the description.
 */
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Skills {
    public class DummySkill : ISkill {

        public int Level { get; set; }
        public bool MaxLevelReached {
            get {
                // Exact equality with the template's maximum.
                return Level == Template.MaxLevel;
            }
        }
        public int LevelBuff { get; set; }
        public VOSkillTemplate Template { get; set; }

        public void ActivateSkill(IWorkingPlace workingPlace, IEmployee employee) {
        }
        public void DeactivateSkill(IWorkingPlace workingPlace, IEmployee employee) {
        }
        public float GetBonus() {
            return 0;
        }
		public string DescriptionText
		{
			get{
				// The percentage is Level × bonus_per_level × 100, for example level 2 with 0.25
				// gives "50%".
				return Loca.Get("skill_"+Template.Id+"_description",new string[]{"percentage", (Level * (Template.bonus_per_level * 100f))+"%"});
			}
		}
    }
}

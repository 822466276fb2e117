/*
 * Raises or lowers the level buff of an employee's skill by an effect's value. It maps the effect
 * type to a skill type and adjusts the first skill whose template has that type. Initialization
 * and activation apply the same increase.
 */
using GalsaNia.Quatatia.Modules.Employees.Skills;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler
{
    public class SkillLevelEffectHandler : IEffectHandler
    {

        public SkillLevelEffectHandler()
        {
        }

        public void InitializeEffect(IEmployee employee, IEmployeeEffect effect)
        {
            // Loading an effect applies the full buff right away, the same as activating it.
            ActivateEffect(employee, effect);
        }

        public void ActivateEffect(IEmployee employee, IEmployeeEffect effect)
        {
            // Only the first matching skill is changed. If the employee has no skill of the mapped
            // type, the effect does nothing.
            ISkill skill = employee.Skills.FirstOrDefault(s => s.Template.skill_type == MapType(effect.Type));
            if (skill != null)
            {
                // The cast truncates toward zero, so a Value of 2.7 adds 2 and -1.5 adds -1.
                // Deactivation subtracts the same truncated amount, so the two calls cancel out.
                skill.LevelBuff += (int)effect.Value;
            }
        }

        public void DeactivateEffect(IEmployee employee, IEmployeeEffect effect)
        {
            ISkill skill = employee.Skills.FirstOrDefault(s => s.Template.skill_type == MapType(effect.Type));
            if (skill != null)
            {
                skill.LevelBuff -= (int)effect.Value;
            }
        }

        /// <summary>
        /// Any effect type not listed in the switch maps to SkillType.NONE. Such a type then
        /// affects only a skill whose template type is NONE.
        /// </summary>
        private SkillType MapType(EmployeeEffectType type)
        {
            switch (type)
            {
                case EmployeeEffectType.HarvestFood: return SkillType.HARVEST_FOOD;
                case EmployeeEffectType.HarvestMaterial: return SkillType.HARVEST_MATERIAL;
                case EmployeeEffectType.Produce: return SkillType.PRODUCE;
                case EmployeeEffectType.Construct: return SkillType.CONSTRUCT;
                case EmployeeEffectType.WisdomScience: return SkillType.WISDOM_SCIENCE;
                case EmployeeEffectType.WisdomReligion: return SkillType.WISDOM_RELIGION;
                case EmployeeEffectType.FarmingStocks: return SkillType.FARMING_STOCKS;
                case EmployeeEffectType.FarmingCrops: return SkillType.FARMING_CROPS;
                case EmployeeEffectType.HuntingWeapons: return SkillType.HUNTING_WEAPONS;
                default: return SkillType.NONE;
            }
        }
    }
}

/*
 * Turns a JSON skill object into the ISkill subclass that its template's skill_type selects. The
 * template is fetched from the employee manager by skill_id, and Level is read from level, while
 * LevelBuff keeps its default. If SkillType yields no skill, an ArgumentException is thrown.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
    public class SkillConverter : JsonCreationConverter<ISkill>
    {
        #region Protected functions

        protected override ISkill Create(Type objectType, JObject jObject)
        {
            VOSkillTemplate template = ServiceLocator.Instance.GetService<IEmployeeManager>().GetSkillTemplate(jObject["skill_id"].ToString());
            
            ISkill skill = SkillType.CreateSkillBySkillType(template.skill_type, null);
            if(skill != null)
            {
                skill.Template = template;
                skill.Level = jObject["level"].ToObject<int>();
                return skill;
            }

            throw new System.ArgumentException("could not create Skill for skill_type: " + jObject["skill_type"]);
        }

        #endregion
    }
}

/*
 * Holds the three lists that the employees service's getPrototypeInfos call is typed to return:
 * experience levels, skill templates and employee name templates.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Experience;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeePrototypeInfos
	{
		public List<ExperienceLevelInfo> ExperienceInfos { get; set; }

		public List<VOSkillTemplate> SkillInfos { get; set; }

		public List<VOEmployeeNameTemplate> EmployeeNames { get; set; }
	}
}

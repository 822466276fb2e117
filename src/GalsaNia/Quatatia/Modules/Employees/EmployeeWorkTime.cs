/*
 * JSON record pairing an employee's Mongo id, under "employee_id", with a work time under
 * "work_time".
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeWorkTime
	{
		[JsonProperty("employee_id")]
		public MongoId EmployeeId { get; set; }

		[JsonProperty("work_time")]
		public float WorkTime { get; set; }
	}
}

using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// An employee name as sent by employees.getPrototypeInfos: its id and the gender it fits.
    /// The shown name is the localisation of the id.
    /// </summary>
    public class VOEmployeeNameTemplate : IEmployeeName
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("gender")]
        public Gender Gender { get; set; }

        [JsonIgnore]
        public string Translation
        {
            get { return Loca.Get("employee_name_" + Id); }
        }
    }
}

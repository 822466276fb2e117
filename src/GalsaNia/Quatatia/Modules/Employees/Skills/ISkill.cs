/*
 * Declares an employee skill with a level and level buff that is activated and deactivated for a
 * working place and employee, and yields a bonus.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
    /// <summary>
    /// Json.NET reads and writes every ISkill through SkillConverter.
    /// </summary>
    [JsonConverter(typeof(SkillConverter))]
    public interface ISkill 
    {
        int   Level               { get; set; }
        bool  MaxLevelReached     { get; }
        int   LevelBuff           { get; set; }

        //for serialization
        VOSkillTemplate Template { get; set; }

        string DescriptionText { get; }

        void ActivateSkill(  IWorkingPlace workingPlace, IEmployee employee );
        void DeactivateSkill( IWorkingPlace workingPlace, IEmployee employee );
        float GetBonus();
    }
}

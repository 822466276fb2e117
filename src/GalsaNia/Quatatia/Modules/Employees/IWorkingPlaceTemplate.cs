/*
 * Declares the static data of a working place: activity types, durability loss and experience gain
 * values, the life phases and skills that qualify a worker, and the food needed.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using System.Collections.Generic;

using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public interface IWorkingPlaceTemplate 
    {
        List<ActivityType>                  ActivityTypes       { get; }
        float                               DurabilityLoss      { get; }
        float                               ExperienceGain      { get; }
        
        /// <summary>
        /// Life phases are unsigned integers, the same type as IExperienceLevelInfo.LifePhase.
        /// </summary>
        List<uint>                          ValidLifePhases     { get; }
        List<SkillType>                     ValidSkills         { get; }
        
        int                                 NeededFood          { get; }
    }
}

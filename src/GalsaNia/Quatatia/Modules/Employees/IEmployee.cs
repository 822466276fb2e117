/*
 * Contract for an employee: id, gender and name, the assigned working place with its type and
 * assignment time, the living place, inventory, colors, experience, body parts and parents, age,
 * life phase and life span, skills and skill bonuses, XP factor, and the activities and equipment
 * it provides.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// Gender values are fixed at 0 and 1, so stored or serialized numbers keep their meaning if
    /// members are reordered or added.
    /// </summary>
    public enum Gender
    {
        Male = 0,
        Female = 1
    }

    public interface IEmployee
    {
        string Id { get; set; }
        Gender Gender { get; }
        IEmployeeName Name { get; set; }
        string EmployeeNameId { get; }
        string WorkingPlaceId { get; set; }
        EpochTime AssignedTime { get; set; }
        WorkingPlaceType workingPlaceType { get; set; }
        IWorkingPlace AssignedWorkingPlace { get; set; }
        IEmployeeInventory Inventory { get; }
        VOColorScheme Colors { get; set; }
        VOExperience Experience { get; set; }
        List<string> Parts {  get; set; }
        IEnumerable<string> GetBodyParts();
        MongoId LivingPlaceId { get; set; }
        WorkerType WorkerType { get; }
        List<MongoId> Parents { get; set; }
        /// <summary>
        /// Age and LifeSpan are unsigned 64-bit and LifePhase is unsigned 32-bit, so none of them
        /// can hold a negative value.
        /// </summary>
        ulong Age {  get; set; }
        uint LifePhase { get; set; }
        ulong LifeSpan { get; }
        IEnumerable<ActivityType> GetActivityTypes();
        IEnumerable<IEquipment> GetEquipment();
        IEnumerable<ISkill> Skills { get; }
        void AddSkill(ISkill skill);
        bool IsWorking {  get; }
        bool NeedsPartnerAgeReached { get; }
        float GetWorkBonus();
        void AddSkillBonus(float bonus);
        void RemoveSkillBonus(float bonus);
        void SetXPFactor(float newFactor);
    }
}

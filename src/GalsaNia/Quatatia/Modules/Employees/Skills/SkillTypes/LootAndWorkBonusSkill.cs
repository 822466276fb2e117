namespace GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes
{
    /// <summary>
    /// For working places of type T: the employee works faster and the place drops more, both by
    /// the skill's bonus.
    /// </summary>
    public class LootAndWorkBonusSkill<T> : BaseSkill<T> where T : IWorkingPlace
    {
        #region Protected functions

        protected override void Activate(T workingPlace, IEmployee employee)
        {
            workingPlace.WorkingPlaceData.DropBonus += GetBonus();
            employee.AddSkillBonus(GetBonus());
        }

        protected override void Deactivate(T workingPlace, IEmployee employee)
        {
            workingPlace.WorkingPlaceData.DropBonus -= GetBonus();
            employee.RemoveSkillBonus(GetBonus());
        }
        #endregion
    }
}

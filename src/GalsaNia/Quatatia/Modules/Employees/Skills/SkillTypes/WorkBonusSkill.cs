namespace GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes
{
    /// <summary>
    /// Makes the employee work faster at any working place whose template accepts the skill:
    /// the bonus is added to the employee's work bonus while assigned.
    /// </summary>
    public class WorkBonusSkill : BaseSkill<IWorkingPlace>
    {
        #region Protected functions

        protected override void Activate(IWorkingPlace workingPlace, IEmployee employee)
        {
            employee.AddSkillBonus(GetBonus());
        }

        protected override void Deactivate(IWorkingPlace workingPlace, IEmployee employee)
        {
            // This removes the current GetBonus value, so the level must not change while the
            // skill is active.
            employee.RemoveSkillBonus(GetBonus());
        }
        #endregion
    }
}

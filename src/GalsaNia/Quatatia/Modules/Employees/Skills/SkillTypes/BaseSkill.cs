/*
 * Base for skills that act on one kind of working place T. ActivateSkill and DeactivateSkill check
 * the place's runtime type and pass it to the subclass, throwing ArgumentException on a mismatch.
 * Level and LevelBuff together set the bonus, and Template supplies the per-level rate and the
 * maximum.
 */
using GalsaNia.Quatatia.Services;
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Skills.SkillTypes
{
    public abstract class BaseSkill<T> : ISkill where T : IWorkingPlace
    {
        #region Properties

        public int Level { get; set; }

        public bool MaxLevelReached
        {
            // True only when Level equals Template.MaxLevel; the popup and the view model use it
            // to stop further improvement.
            get { return Level == Template.MaxLevel; }
        }

        public int LevelBuff { get; set; }
        public VOSkillTemplate Template { get; set; }

        #endregion

        #region Protected abstract functions

        protected abstract void Activate(T workingPlace, IEmployee employee);
        protected abstract void Deactivate(T workingPlace, IEmployee employee);

        #endregion

        #region Protected constructor

        protected BaseSkill()
        {

        }

        #endregion

        #region Public functions

        public float GetBonus()
        {
            // Example: bonus_per_level 0.05, Level 2 and LevelBuff 1 give 0.15.
            return Template.bonus_per_level * (Level + LevelBuff);
        }

        public void ActivateSkill(IWorkingPlace workingPlace, IEmployee employee)
        {
            if (workingPlace is T)
            {
                Activate((T)workingPlace, employee);
            }
            else
            {
                throw new ArgumentException("could not activate skill, typeof " + workingPlace.GetType() + " does not fit skillType: " + Template.skill_type);
            }
        }

        public void DeactivateSkill(IWorkingPlace workingPlace, IEmployee employee)
        {
            if (workingPlace is T)
            {
                Deactivate((T)workingPlace, employee);
            }
            else
            {
                throw new ArgumentException("could not deactivate skill, typeof " + workingPlace.GetType() + " does not fit skillType: " + Template.skill_type);
            }
        }

        public string DescriptionText
        {
            get
            {
                // The percentage uses Level alone, without LevelBuff: Level 2 at 0.05 per level
                // shows 10%.
                return Loca.Get("skill_" + Template.Id + "_description", new string[] { "percentage", Level*(Template.bonus_per_level * 100) + "%" });
            }
        }

        #endregion
    }
}

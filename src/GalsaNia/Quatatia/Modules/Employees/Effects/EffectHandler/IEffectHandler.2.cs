using GalsaNia.Quatatia.Modules.Employees.Inventory;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler
{
    /// <summary>
    /// Processes <see cref="IEmployeeEffect"/> whenever necessary.
    /// </summary>
    public interface IEffectHandler
    {
        /// <summary>
        /// Called whenever the entity is initialized and after fixture without notification.
        /// Based on <see cref="InitializeEffect"/>.
        /// Will only be call for employees with effects.
        /// </summary>
        /// <param name="employee">The employee with the effect.</param>
        /// <param name="effect">The effect to activate.</param>
        void InitializeEffect(IEmployee employee, IEmployeeEffect effect);

        /// <summary>
        /// Activates an <see cref="IEmployeeEffect"/>.
        /// </summary>
        /// <param name="employee">The employee with the effect.</param>
        /// <param name="effect">The effect to activate.</param>
        void ActivateEffect(IEmployee employee, IEmployeeEffect effect);

        /// <summary>
        /// Deactivates an <see cref="IEmployeeEffect"/>.
        /// </summary>
        /// <param name="employee">The employee with the effect.</param>
        /// <param name="effect">The effect to activate.</param>
        void DeactivateEffect(IEmployee employee, IEmployeeEffect effect);
    }
}

using GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler;

namespace GalsaNia.Quatatia.Modules.Employees.Effects
{
    /// <summary>
    /// Enum for all types of employee effects.
    /// </summary>
    public enum EmployeeEffectType
    {
        /// <summary>
        /// Default value for an effect whose type could not be read.
        /// </summary>
        Unknown,
        MovementSpeed,
        UnlockSlot,
        HarvestFood,
        HarvestMaterial,
        Produce,
        Construct,
        WisdomScience,
        WisdomReligion,
        FarmingCrops,
        FarmingStocks,
        /// <summary>
        /// Each value must have a matching IEffectHandler, or the effect is never processed.
        /// </summary>
        HuntingWeapons
    }

    /// <summary>
    /// An employee effect is activated depending on equipment that has been assigned to it.
    /// Actual processing of the effect is done in <see cref="IEffectHandler"/> classes.
    /// </summary>
    public interface IEmployeeEffect
    {
        /// <summary>
        /// Gets the effect type.
        /// </summary>
        EmployeeEffectType Type { get; }

        /// <summary>
        /// Gets the base value of the effect, e.g. a factor.
        /// </summary>
        float Value { get; }
    }
}

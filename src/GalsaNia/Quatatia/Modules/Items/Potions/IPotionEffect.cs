using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    /// <summary>
    /// Defines the potion effect type.
    /// </summary>
    public enum PotionEffectType
    {
        /// <summary>
        /// Energy amount
        /// </summary>
        Energy,
        /// <summary>
        /// Skip time by x seconds
        /// </summary>
        TimeSkip,
        /// <summary>
        /// Amount of output skip
        /// </summary>
        Output
    }

    /// <summary>
    /// Mode which defines how the value of a potion needs to get handled.
    /// </summary>
    public enum PotionMode
    {
        /// <summary>
        /// Add amount to current battle
        /// </summary>
        Relative,

        /// <summary>
        /// Replace current battle with amount
        /// Might need to set 0 in any case via additional effect
        /// </summary>
        Absolute
    }

    /// <summary>
    /// One change that a potion applies to its targets.
    /// </summary>
    public interface IPotionEffect
    {
        PotionEffectType Type { get; }

        /// <summary>
        /// The amount of changes upon applying.
        /// </summary>
        float Amount { get; }

        /// <summary>
        /// How the amount should be applied.
        /// </summary>
        PotionMode Mode { get; set; }

        /// <summary>
        /// Unique identifier for the group of target, e.g. "energy" or "food" ...
        /// </summary>
        string Group { get; set; }

        /// <summary>
        /// All items valid for this effect. If empty all Activeparkentities might be targets.
        /// </summary>
        List<string> ValidTargets { get; set; }

        /// <summary>
        /// All items that must be used. This is in addition to valid targets.
        /// </summary>
        List<string> ExplicitTargets { get; set; }
    }
}

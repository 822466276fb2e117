namespace GalsaNia.Quatatia.Modules.Experience
{
    /// <summary>
    /// Provides experience information.
    /// </summary>
    public interface IExperienceInfo
    {
        /// <summary>
        /// Gets the current experience value.
        /// </summary>
        ulong Current { get; }

        /// <summary>
        /// Gets the maximum possible experience value.
        /// </summary>
        ulong Max { get; }

        /// <summary>
        /// Gets the skill points value.
        /// </summary>
        ulong Points { get; }

        /// <summary>
        /// Gets the level value.
        /// </summary>
        uint Level { get; }
    }
}

using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Employees.WorkingOptions
{
    /// <summary>
    /// Depending on the working place, there are one or more options how to work
    /// and what result to deliver, e.g. more material but less quality.
    /// Implementations must be <see cref="JsonObjectAttribute"/> and have a public standard constructor.
    /// </summary>
    public interface IWorkingOption
    {
        /// <summary>
        /// Number of this option; stored in IWorkingPlaceData.WorkingOption.
        /// </summary>
        int Option { get; }

        /// <summary>
        /// Gets the factor to be applied on the result amount.
        /// </summary>
        float ResultFactor { get; }

        /// <summary>
        /// Gets the duration in seconds.
        /// </summary>
        int Duration { get; }

        /// <summary>
        /// Premium cost of choosing this option.
        /// </summary>
        int Premuim { get; set; }
    }
}

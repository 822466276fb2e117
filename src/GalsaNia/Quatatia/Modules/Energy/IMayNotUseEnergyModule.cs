namespace GalsaNia.Quatatia.Modules.Energy
{
    /// <summary>
    /// Indicates a module which is able to show negative feedback once the assigned GameEntity has an energy need.
    /// </summary>
    public interface IMayNotUseEnergyModule
    {
        /// <summary>
        /// Method which shows a negative feedback for using the energy trigger.
        /// </summary>
        void ShowNegativeEnergyUseFeedback();

        /// <summary>
        /// Whether the implementing module has a manifest feedback method.
        /// </summary>
        bool HasFeedback { get; }
    }
}

namespace GalsaNia.Quatatia.Modules.Energy
{
    /// <summary>
    /// Provides energy information.
    /// </summary>
    public interface IEnergyProvider
    {
        IEnergyInfo EnergyInfo { get; }

        /// <summary>
        /// Use a certain amount of energy.
        /// </summary>
        /// <param name="amount">The amount to use.</param>
        /// <returns>Returns <c>true</c> if there is enough energy to be used.</returns>
        bool UseEnergy(float amount);
        /// <summary>
        /// Replaces the held energy values, for example with data from the server.
        /// </summary>
        void UpdateEnergy(IEnergyInfo energyInfo);
        /// <summary>
        /// Sets Energy back to MaxEnergy.
        /// </summary>
        void RefillEnergy();
    }
}

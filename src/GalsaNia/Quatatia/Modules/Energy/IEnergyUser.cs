namespace GalsaNia.Quatatia.Modules.Energy
{
    /// <summary>
    /// Defines different effects for energy usage.
    /// </summary>
    public enum EnergyEffects
    {
        /// <summary>
        /// Energy use shows no visual effect.
        /// </summary>
        None,
        Hammer
    }

    /// <summary>
    /// Indicates how the usage of energy to fuel the implementing entities is allowed depending from the player's state.
    /// </summary>
    public enum UseEnergyAllowance
    {
        /// <summary>
        /// Using energy is allowed.
        /// </summary>
        Allowed,

        /// <summary>
        /// Using energy is not allowed because the warehouse is full.
        /// </summary>
        WarehouseFull,

        /// <summary>
        /// Using energy is not allowed because the player is not a high enough evolution level.
        /// </summary>
        HigherEvoRequired,

        /// <summary>
        /// Using energy is not allowed in general.
        /// </summary>
        DefaultNotAllowed,

        /// <summary>
        /// Using energy is not allowed because an employee is assigned.
        /// </summary>
        WorkerAssigned
    };

    /// <summary>
    /// Internal ID interface which entities can use if they are capable and willing to be fueled with energy.
    /// </summary>
    public interface IEnergyUser
    {
        /// <summary>
        /// Gets the amount of energy that is needed to fuel the implementing entity.
        /// </summary>
        float EnergyNeeded { get; }

        /// <summary>
        /// Gets an indicator on whether the energy trigger can be used to fuel the implementing entity.
        /// </summary>
        UseEnergyAllowance MayUseEnergy { get; }
        
        /// <summary>
        /// Gets the <see cref="EnergyEffects"/> that should be visualized once the energy is used to fuel this item.
        /// </summary>
        EnergyEffects UsageEffect { get; }

        /// <summary>
        /// Gets the needed evolution level to fuel this item with energy.
        /// </summary>
        int RequiredEvoLevel { get; }

        /// <summary>
        /// Event method which is being called once the energy has been used to fuel the implementing entity.
        /// </summary>
        /// <param name="energyBefore">The amount of energy the player had before using it.</param>
        /// <param name="energyNeeded">The amount of energy the player has used to fuel this entity.</param>
        void EnergyUsed(float energyBefore, float energyNeeded);
        
        /// <summary>
        /// Method for playing a sound effect once the energy has been used to fuel the implementing entity.
        /// </summary>
        void PlaySoundEffect();

        /// <summary>
        /// Method which gets called once the energy button is clicked while it should be used to fuel this item.
        /// </summary>
        void OnEnergyClick();
    }
}

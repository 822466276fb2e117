
namespace GalsaNia.Quatatia.Modules.Energy
{
    /// <summary>
    /// Provides energy information.
    /// </summary>
    public interface IEnergyInfo
    {
        /// <summary>
        /// Current energy, expected to stay between 0 and MaxEnergy.
        /// </summary>
        float Energy { get; set; }
        float MaxEnergy { get; set; }
    }

}

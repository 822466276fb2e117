/*
 * Exposes the IEvoLevel of whatever implements it, read-only.
 */
namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public interface IEvoLevelProvider
    {
        IEvoLevel EvoLevel { get; }
    }
}

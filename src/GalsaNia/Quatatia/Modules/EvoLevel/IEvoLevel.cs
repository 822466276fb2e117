/*
 * Holds an evolution level number together with its population limit.
 */
namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public interface IEvoLevel
    {
        int PopulationLimit { get; set; }
        int Level { get; set; }
    }
}

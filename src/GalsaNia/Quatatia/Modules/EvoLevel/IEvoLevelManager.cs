/*
 * Looks up the VOEvoLevel value object for a given level number.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.EvoLevel
{
    public interface IEvoLevelManager
    {
        VOEvoLevel GetEvoLevelData(int level);
    }
}

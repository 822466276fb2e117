/*
 * Gives an owner entity and the epoch time at which something completes.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public interface ITimeProvider
    {
        EpochTime CompletionTime { get; }

        GameEntity Owner { get; set; }
    }
}

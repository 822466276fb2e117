using GalsaNia.Core.Application;

namespace Quatatia.Games.Stonies
{
    /// <summary>
    /// Brings an account up to date with content added after it was created, once its park has
    /// loaded.
    /// </summary>
    public interface IAccountModifyManager : IInitializable
    {
    }
}

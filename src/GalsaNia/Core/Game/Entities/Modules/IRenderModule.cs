/*
 * Declares what a module that draws an entity exposes: a sprite, a layer and a settable state
 * name.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public interface IRenderModule : IGameEntityModule
    {
        string SpriteName { get; set; }

        string Layer { get; set; }

        string State { get; set; }

        bool HasState(string state);
    }
}

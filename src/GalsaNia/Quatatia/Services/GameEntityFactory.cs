/*
 * Builds a bare game entity for a template name: the name becomes the sprite of a mesh render
 * module on the "GameObject" layer, wired to the message bus from the service locator, and a
 * spatial module bound to the entity is attached.
 */
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Quatatia.Services
{
    public class GameEntityFactory : IGameEntityFactory
    {
        public GameEntityFactory()
        {
            
        }

        public GameEntity CreateEntity(string templatename)
        {
            GameEntity entity = new GameEntity();
            entity.Renderer = new MeshRenderModule(ServiceLocator.Instance.GetService<IMessageBus>());
            entity.Renderer.SpriteName = templatename;
            entity.Renderer.Layer = "GameObject";   
            entity.Spatial = new SpatialModule(entity);
            return entity;
        }

    }

}

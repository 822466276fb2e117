/*
 * Base factory for agent entities. CreateEntity builds a mesh-rendered entity on the "Agent" layer
 * and attaches, in this order, the game object definition registered under the same id, an agent
 * module, and any modules a subclass adds. Definitions must be registered through
 * ConditionallyAddGameObjectDefinition before an entity with that id is created.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Factories
{
    public abstract class CharacterFactory<TData> : IGameObjectDefinitionRepository
    {
        protected readonly IInstanceManager _instanceManager;
        protected readonly IMessageBus _messageBus;
        private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;

        public CharacterFactory(IInstanceManager instanceManager, IMessageBus messageBus)
        {
            _instanceManager = instanceManager;
            _messageBus = messageBus;
            _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
        }

        public GameEntity CreateEntity(string id, PathNetwork pathNetwork, TData data)
        {
            GameEntity entity = new GameEntity();
            entity.Renderer = new MeshRenderModule(_messageBus);
            entity.Renderer.SpriteName = id;
            entity.Renderer.Layer = "Agent";

            entity.Spatial = new SimpleSpatialModule(entity);

            #region MODULES

            // The Dictionary indexer throws KeyNotFoundException when no definition has been
            // registered for this id.
            entity.AddModule(_gameObjectDefinitions[id]);

            #endregion

            entity.AddModule(CreateAgentModule(id, pathNetwork));

            AddModules(entity, data);

            return entity;
            
        }

        /// <summary>
        /// By default the agent strolls the given path network; subclasses can override this to
        /// supply another agent module.
        /// </summary>
        protected virtual AgentModule CreateAgentModule(string id, PathNetwork pathNetwork)
        {
            return new AgentModule(
                    new StrollBehaviour(pathNetwork)
                );
        }

        protected virtual void AddModules(GameEntity entity, TData data)
        {

        }

        #region IGameObjectDefinitionRepository members

        public virtual void DeInitialize()
        {

        }

        public void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def)
        {
            // Indexer assignment adds a new definition or replaces an existing one under the same
            // id, so the last registration wins.
            _gameObjectDefinitions[id] = def;
        }

        public GameObjectDefinition GetGameObjectDefinition(string id)
        {
            // Throws KeyNotFoundException for an id that was never registered.
            return _gameObjectDefinitions[id];
        }

        #endregion
    }
}

/*
 * Builds GameEntity objects for park objects out of typed templates and registered
 * GameObjectDefinitions. The public entry points find a template by plan id, by template id or by
 * the data's TemplateId. When no data is given they supply default data with rotation 0 and scale
 * 1, and they all end in CreateEntity(template, data). That method needs a definition registered
 * under the template's id. It then runs the subclass hooks in a fixed order: ModifyData before
 * anything is built, AddModules after the renderer, spatial module and definition are attached,
 * and ModifyEntity after the state is set to Initialized. The factory owns its TemplateRepository
 * and a dictionary of definitions keyed by template id.
 */
using GalsaNia.Core;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Sound;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class GenericFactory<TTemplate, TData> : IQuataTiaEntityFactory, IGameObjectDefinitionRepository
            where TData : VOParkObject, new()
            where TTemplate : VOParkObjectTemplate
    {
        protected IMessageBus _messageBus;
        private string _resourcePrefix;
        /// <summary>
        /// Keyed by template id; CreateEntity looks up template.id here, so a template without an
        /// entry cannot be built.
        /// </summary>
        private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;
        protected IBatchManager _executionBatchManager;
        private TemplateRepository<TTemplate> _templates;
        protected ISoundManager _soundManager;

        public GenericFactory(IMessageBus messageBus, string resourcePrefix, IBatchManager executionBatchManager, ISoundManager soundManager)
        {
            _messageBus = messageBus;
            _resourcePrefix = resourcePrefix;
            _executionBatchManager = executionBatchManager;
            _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
            _templates = new TemplateRepository<TTemplate>();
            _soundManager = soundManager;
        }

        public TemplateRepository<TTemplate> Templates
        {
            get
            {
                return _templates;
            }
        }

        /// <summary>
        /// Adds the definition, or replaces the one already stored under the same id; no condition
        /// is checked.
        /// </summary>
        public void ConditionallyAddGameObjectDefinition(string id, GameObjectDefinition def)
        {
            _gameObjectDefinitions[id] = def;
        }

        public GameObjectDefinition GetGameObjectDefinition(string id)
        {
            // The Dictionary indexer throws KeyNotFoundException when the id was never registered.
            return _gameObjectDefinitions[id];
        }

        /// <summary>
        /// Only id, cell position, flip, rotation and scale are copied into a fresh TData, so any
        /// other field of the incoming data, such as TemplateId, is not carried over. Null data is
        /// passed on as null, and the typed overload then substitutes its defaults.
        /// </summary>
        public GameEntity CreateNewEntityFromPlan(string planId, VOParkObject data = null)
        {
            return CreateNewEntityFromPlan(planId, (TData)(data != null ? (VOParkObject)new TData
            {
                id = data.id,
                cell_x = data.cell_x,
                cell_y = data.cell_y,
                flipped = data.flipped,
                Rotation = data.Rotation,
                Scale = data.Scale
            } : null));
        }

        /// <summary>
        /// Matches on the template's construction_plan_id rather than its id; a missing template
        /// throws instead of returning null.
        /// </summary>
        public GameEntity CreateNewEntityFromPlan(string planId, TData data)
        {
            TTemplate template = _templates.GetTemplateByPlanID(planId);
            if (template == null)
            {
                throw new KeyNotFoundException("No template found for planId " + planId);
            }
            return CreateEntity(template, data != null ? data : new TData
            {
                Rotation = 0.0f,
                Scale = 1.0f
            });
        }

        public GameEntity CreateNewEntityByTemplateId(string templateId)
        {
            TTemplate template = _templates.GetTemplate(templateId.ToString());
            if (template == null)
            {
                throw new KeyNotFoundException("No template found for template id " + templateId);
            }
            return CreateEntity(template, new TData
            {
                Rotation = 0.0f,
                Scale = 1.0f
            });
        }

        /// <summary>
        /// The cast throws InvalidCastException when the data is a VOParkObject of another subtype
        /// than this factory's TData.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
            return CreateEntity((TData)data);
        }

        public GameEntity CreateEntity(TData data)
        {
            TTemplate template = _templates.GetTemplate(data.TemplateId.ToString());
            if (template == null)
            {
                throw new KeyNotFoundException("No template found for template id " + data.TemplateId);
            }
            return CreateEntity(template, data);
        }

        /// <summary>
        /// Missing templates throw in the lookups above, but a missing definition only logs a
        /// warning and returns null here, so callers must handle a null entity.
        /// </summary>
        public GameEntity CreateEntity(TTemplate template, TData data)
        {

            if (!_gameObjectDefinitions.ContainsKey(template.id))
            {
                Logger.Log("No gameObject Definition found for " + template.id, LogLevel.Warning);
                return null;
            }

            // Runs before the spatial module is set up, so an override that fills in cell_x/cell_y
            // or id (as PetsFactory does) affects where the entity is placed.
            ModifyData(template, data);

            GameObjectDefinition gameObjectDefinition = _gameObjectDefinitions[template.id];
            GameEntity entity = new GameEntity();

            //Create Renderer
            entity.Renderer = new MeshRenderModule(_messageBus);
            entity.Renderer.SpriteName = _resourcePrefix + "." + template.id;
            entity.Renderer.Layer = "GameObject";

            entity.Spatial = new SpatialModule(entity);
            entity.Spatial.Init(data.cell_x, data.cell_y, gameObjectDefinition.occupation.Clone());
            entity.Spatial.Scale = data.Scale;
            entity.Spatial.Rotation = data.Rotation;
            // Flip is applied after scale and rotation have been set.
            if (data.flipped)
            {
                entity.Spatial.Flip();
            }

            // The definition itself becomes a module; SetBlockingCells reads it back through
            // GetModule<GameObjectDefinition>.
            entity.AddModule(gameObjectDefinition);

            AddModules(entity, template, data, gameObjectDefinition);

            // The state is set before ModifyEntity, so overrides see a fully assembled,
            // initialized entity.
            entity.CurrentState = GameEntityState.Initialized;
            ModifyEntity(entity, data);
            return entity;
        }

        protected virtual void ModifyData(TTemplate template, TData data)
        {
        }

        /// <summary>
        /// Overrides should call base: it adds the spatial state publisher and sound modules, then
        /// registers one MeshRenderInfo per component ref. The cast relies on CreateEntity having
        /// assigned a MeshRenderModule as the renderer.
        /// </summary>
        protected virtual void AddModules(GameEntity entity, TTemplate template, TData data, GameObjectDefinition gameObjectDefinition)
        {

            entity.AddModule(new SpatialStatePublisherModule(_messageBus));
            entity.AddModule(new global::Assets.Quatatia.Park.Factories.SoundModule(_soundManager));

            foreach (var comp in gameObjectDefinition.Components)
            {
                var def = new MeshRenderInfo()
                {
                    RenderState = comp.state,
                    VisualState = comp.visualstate,
                    Animation = comp.animation,
                    NextState = comp.animationcompletestate,
                    Effect = comp.effect,
                    WorkerActivity = comp.workeractivity,
                    Interruptable = comp.interruptable
                };

                ((MeshRenderModule)entity.Renderer).AddStateInfo(def);
            }
        }

        protected virtual void ModifyEntity(GameEntity entity, TData data)
        {
        }

        /// <summary>
        /// Returns the typed template upcast to the base template type, or null when no template
        /// has that plan id.
        /// </summary>
        public VOParkObjectTemplate GetTemplateByPlanID(string planId)
        {
            return (VOParkObjectTemplate)Templates.GetTemplateByPlanID(planId);
        }

        public VOParkObjectTemplate GetTemplate(string templateId)
        {
            return (VOParkObjectTemplate)Templates.GetTemplate(templateId.ToString());
        }

        /// <summary>
        /// Does nothing unless the entity has a PathBlockerModule and the definition carries
        /// blockingCells.
        /// </summary>
        protected void SetBlockingCells(GameEntity entity)
        {
            CellSet cells = entity.GetModule<GameObjectDefinition>().blockingCells;

            if (entity.HasModule<PathBlockerModule>() && cells != null)
            {
                entity.GetModule<PathBlockerModule>().SetBlockingCells(cells);
            }
        }
    }
}

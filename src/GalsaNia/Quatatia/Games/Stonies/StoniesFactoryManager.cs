/*
 * Builds one instance of each park-entity factory and routes requests to them by construction plan
 * id, template id, value-object type or definition type string. The constructor stores the
 * injected services and then builds all factories, so every lookup is ready once construction
 * returns. Plan-based and data-based creation pick a factory and let it build the GameEntity. Some
 * paths also register the result with the own instance's entity manager. Template data arrives
 * through HandlePrototypes and is cleared again in ClearProtoypes and DeInitialize. The worker
 * factory is kept apart: it sits only in the definition-type map and is reached through
 * GetWorkerFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Modules.Pets;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Quatatia.Modules.Container;
using Alvario.Various.Exceptions;
using UnityEngine;

namespace GalsaNia.Quatatia.Games.Stonies
{
    public class StoniesFactoryManager : IInitializableFactoryManager, IFactoryManager, IGameObjectDefinitionRepositoryManager
    {
        private AnimalFactory _animalFactory;
        private DecorationFactory _decoFactory;
        private PetsFactory _petsFactory;
        private EnclosureFactory _enclosureFactory;
        private BuildingFactory _buildingsFactory;
        private WorkerFactory _workerFactory;
        private MaterialSupplierFactory _materialSupplierFactory;
        private FieldFactory _fieldFactory;
        private ContainerFactory _containerFactory;
        
        private readonly IMessageBus _messageBus;
        private readonly IInstanceManager _instanceManager;
        private readonly IBatchManager _executionBatchManager;
        private ISoundManager _soundManager;
        private IEnergyProvider _energyProvider;
        private ConstructionFactory _constructionFactory;
        private ICoroutineStarter _coroutineStarter;
        private IEmployeeManager _employeeManager;
        private readonly IProductManager _productManager;
        private readonly IInputManager _inputManager;

        /// <summary>
        /// Holds every factory except the worker factory, in the order used by the first-match
        /// searches in GetFactoryByPlanId and GetPlanIdForTemplateId.
        /// </summary>
        private readonly List<IQuataTiaEntityFactory> _factories = new List<IQuataTiaEntityFactory>();
        private readonly Dictionary<GameEntityType, IQuataTiaEntityFactory> _factoriesByGameEntityType = new Dictionary<GameEntityType, IQuataTiaEntityFactory>();
        /// <summary>
        /// Keys are matched case-sensitively as written in CreateFactories, so "Pets" needs its
        /// capital letter while the other keys are lowercase. This is the only map that also holds
        /// the worker factory.
        /// </summary>
        private readonly Dictionary<string, IGameObjectDefinitionRepository> _factoriesByGameObjectDefinitionType = new Dictionary<string, IGameObjectDefinitionRepository>();
        /// <summary>
        /// Keyed by the exact runtime type of a value object. CreateEntity indexes it directly, so
        /// a type not registered here, including a subclass of a registered one, throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, IQuataTiaEntityFactory> _factoriesByDataType = new Dictionary<Type, IQuataTiaEntityFactory>();

        public StoniesFactoryManager(IMessageBus messageBus, IInstanceManager instanceManager, IProductManager productManager,
            IBatchManager executionBatchManager, ISoundManager soundManager, IEnergyProvider energyProvider,
            ICoroutineStarter coroutineStarter, IEmployeeManager employeeManager, IInputManager inputManager)
        {
            _messageBus = messageBus;
            _instanceManager = instanceManager;
            _productManager = productManager;
            _executionBatchManager = executionBatchManager;
            _soundManager = soundManager;
            _energyProvider = energyProvider;
            _coroutineStarter = coroutineStarter;
            _employeeManager = employeeManager;
            _inputManager = inputManager;

            // Runs only after all fields are set, because the factories are built from these
            // service references.
            CreateFactories();
        }

        /// <summary>
        /// Creates the ten factories and registers each one in the lookup structures. A factory
        /// left out of a map cannot be reached through the lookups that use that map.
        /// </summary>
        private void CreateFactories()
        {
			// create
            _animalFactory = new AnimalFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager);
            _decoFactory = new DecorationFactory(_messageBus, _executionBatchManager, _soundManager, _instanceManager, _inputManager);
            _petsFactory = new PetsFactory(_messageBus, _executionBatchManager, _soundManager);
            _enclosureFactory = new EnclosureFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager, _inputManager);
            _buildingsFactory = new BuildingFactory(_messageBus, _executionBatchManager, _soundManager, _instanceManager, _productManager, _energyProvider, _coroutineStarter, _inputManager);
            _materialSupplierFactory = new MaterialSupplierFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager, _energyProvider, _coroutineStarter);
            _constructionFactory = new ConstructionFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager);
            _fieldFactory = new FieldFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager, _inputManager);
            _workerFactory = new WorkerFactory(_instanceManager, _messageBus, _employeeManager);
            _containerFactory = new ContainerFactory(_messageBus, _executionBatchManager, _soundManager, _instanceManager);

            // The worker factory is not added to this list, so plan and template searches never
            // consider it.
            _factories.Add(_animalFactory);
            _factories.Add(_decoFactory);
            _factories.Add(_petsFactory);
            _factories.Add(_enclosureFactory);
            _factories.Add(_buildingsFactory);
            _factories.Add(_materialSupplierFactory);
            _factories.Add(_constructionFactory);
            _factories.Add(_fieldFactory);
            _factories.Add(_containerFactory);

            _factoriesByGameEntityType[GameEntityTypeStone.ANIMALS] = _animalFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.DECORATIONS] = _decoFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.Pets] = _petsFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.ENCLOSURES] = _enclosureFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.BUILDINGS] = _buildingsFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.MATERIAL_SUPPLIER] = _materialSupplierFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.CONSTRUCTIONS] = _constructionFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.FIELD] = _fieldFactory;
            _factoriesByGameEntityType[GameEntityTypeStone.CONTAINER] = _containerFactory;


            _factoriesByGameObjectDefinitionType["animal"] = _animalFactory;
            _factoriesByGameObjectDefinitionType["decoration"] = _decoFactory;
            _factoriesByGameObjectDefinitionType["Pets"] = _petsFactory;
            _factoriesByGameObjectDefinitionType["enclosure"] = _enclosureFactory;
            _factoriesByGameObjectDefinitionType["building"] = _buildingsFactory;
            _factoriesByGameObjectDefinitionType["worker"] = _workerFactory;
            _factoriesByGameObjectDefinitionType["materialsupplier"] = _materialSupplierFactory;
            _factoriesByGameObjectDefinitionType["construction"] = _constructionFactory;
            _factoriesByGameObjectDefinitionType["field"] = _fieldFactory;
            _factoriesByGameObjectDefinitionType["container"] = _containerFactory;

            // GetFactory<T> searches this map's values, so only factories registered here can be
            // found by type.
            _factoriesByDataType[typeof (VOAnimal)] = _animalFactory;
            _factoriesByDataType[typeof (VOBuilding)] = _buildingsFactory;
            _factoriesByDataType[typeof (VODecoration)] = _decoFactory;
            _factoriesByDataType[typeof (VOPets)] = _petsFactory;
            _factoriesByDataType[typeof (VOEnclosure)] = _enclosureFactory;
            _factoriesByDataType[typeof (VOMaterialSupplier)] = _materialSupplierFactory;
            _factoriesByDataType[typeof (VOConstruction)] = _constructionFactory;
            _factoriesByDataType[typeof (VOField)] = _fieldFactory;
            _factoriesByDataType[typeof (VOContainer)] = _containerFactory;
        }

        /// <summary>
        /// Resolves the factory through GetFactoryByPlanId and returns null when no factory knows
        /// the plan. Otherwise it passes data on to the factory unchanged and registers any
        /// non-null entity with the own instance's entity manager.
        /// </summary>
        public GameEntity CreateNewEntityFromPlan(IConstructionPlan plan, VOParkObject data = null)
        {
            var planId = (string) plan.Id;
            var factory = GetFactoryByPlanId(planId);

            if (factory == null) return null;
            var entity = factory.CreateNewEntityFromPlan(planId,data);
			if (entity != null)
            {
                _instanceManager.Own.EntityManager.AddEntity(entity);
            }
            return entity;
        }

        
		/// <summary>
		/// Unlike the plan-based methods, the created pet is returned without being added to the
		/// entity manager. The PetsFactory is found through GetFactory, that is, through the
		/// data-type map.
		/// </summary>
		public GameEntity CreateNewPetFromTemplateId(string templateId)
		{
		    var factory = GetFactory<PetsFactory>();
		    if (factory == null) return null;
		    var entity = factory.CreateNewEntityByTemplateId(templateId);
			
            return entity;
        }

		/// <summary>
		/// Skips the plan lookup and always uses the construction factory, treating the plan id as
		/// its template id. A non-null result is registered as in CreateNewEntityFromPlan.
		/// </summary>
		public GameEntity CreateNewConstructionFromPlan(IConstructionPlan plan)
		{
            var planId = (string) plan.Id;
            var entity = _constructionFactory.CreateNewEntityByTemplateId(planId);
            
            if (entity != null)
            {
                _instanceManager.Own.EntityManager.AddEntity(entity);
            }
            return entity;
        }

        /// <summary>
        /// Returns the template a plan produces, found through the same first-match search that
        /// skips the construction factory.
        /// </summary>
        public VOParkObjectTemplate GetConstructionPlanResult(IConstructionPlan plan)
        {
            var factory = GetFactoryByPlanId((string) plan.Id);
            return factory.GetTemplateByPlanID((string) plan.Id);
        }

        /// <summary>
        /// Checks the factories in list order and returns the plan id of the first template match.
        /// For example, a template id known to both the animal and the decoration factory resolves
        /// through the animal factory. No match throws ConfigMissingException.
        /// </summary>
        public string GetPlanIdForTemplateId(string templateId)
        {
            var factory = _factories
                .FirstOrDefault(e => e.GetTemplate(templateId)!=null);
            if (factory == null) throw new ConfigMissingException("No factory with template id "+templateId+"!");
            return factory.GetTemplate(templateId).construction_plan_id;

        }

        /// <summary>
        /// Excludes the construction factory by exact type, then returns the first remaining
        /// factory in list order that has a template for the plan, or null when none does.
        /// </summary>
        private IQuataTiaEntityFactory GetFactoryByPlanId(string planId)
        {
            return _factories
                .Where(f => f.GetType()!= typeof(ConstructionFactory))
                .FirstOrDefault(f => f.GetTemplateByPlanID(planId) != null);
        }

        /// <summary>
        /// Picks the factory by data.GetType(), so a null argument fails at GetType and an
        /// unregistered type throws from the indexer. The entity is not registered here;
        /// CreateEntityAndAdd does that.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
			return _factoriesByDataType[data.GetType()].CreateEntity(data);
		}

		/// <summary>
		/// Same as CreateEntity, followed by registration of a non-null entity with the own
		/// instance's entity manager.
		/// </summary>
		public GameEntity CreateEntityAndAdd(VOParkObject data)
        {
            var entity = CreateEntity(data);
            if (entity != null)
            {
                _instanceManager.Own.EntityManager.AddEntity(entity);
            }
            return entity;
        }

        /// <summary>
        /// Replaces the template sets of nine factories with the matching lists from the server
        /// response. The worker factory receives no templates here.
        /// </summary>
        public void HandlePrototypes(GetGamePrototypesResponse response)
        {
            _animalFactory.Templates.SetTemplates(response.animals);
            _decoFactory.Templates.SetTemplates(response.decorations);
            _petsFactory.Templates.SetTemplates(response.pets);
            _enclosureFactory.Templates.SetTemplates(response.enclosures);
            _buildingsFactory.Templates.SetTemplates(response.buildings);
            _materialSupplierFactory.Templates.SetTemplates(response.materialSuppliers);
            _fieldFactory.Templates.SetTemplates(response.fields);
            _constructionFactory.Templates.SetTemplates(response.constructions);
            _containerFactory.Templates.SetTemplates(response.containers);
        }

        /// <summary>
        /// Clears the templates first, then shuts down the worker factory.
        /// </summary>
        public void DeInitialize()
        {
            ClearProtoypes();
            _workerFactory.DeInitialize();
        }

        public void ClearProtoypes()
        {
            _decoFactory.Templates.ClearTemplates();
            _petsFactory.Templates.ClearTemplates();
            _animalFactory.Templates.ClearTemplates();
            _enclosureFactory.Templates.ClearTemplates();
            _buildingsFactory.Templates.ClearTemplates();
            _materialSupplierFactory.Templates.ClearTemplates();
            _constructionFactory.Templates.ClearTemplates();
            _fieldFactory.Templates.ClearTemplates();
        }

        /// <summary>
        /// Forwards to the repository registered for the type. An unknown type throws a
        /// KeyNotFoundException naming that type instead of being ignored.
        /// </summary>
        public void ConditionallyAddGameObjectDefinition(string type, string id, GameObjectDefinition def)
        {
            if(_factoriesByGameObjectDefinitionType.ContainsKey(type))
            {
                _factoriesByGameObjectDefinitionType[type].ConditionallyAddGameObjectDefinition(id, def);
            }
            else
            {
                throw new System.Collections.Generic.KeyNotFoundException("Could not add game object definition for type '"+type+"'");
            }
        }

        /// <summary>
        /// There is no key check here, so an unknown type throws the dictionary's own
        /// KeyNotFoundException.
        /// </summary>
        public GameObjectDefinition GetGameObjectDefinition(string type, string id)
        {
            return _factoriesByGameObjectDefinitionType[type].GetGameObjectDefinition(id);
        }

        /// <summary>
        /// This is the only accessor for the worker factory, since it is absent from the data-type
        /// map and GetFactory&lt;WorkerFactory&gt; would return null.
        /// </summary>
        public WorkerFactory GetWorkerFactory()
        {
            return _workerFactory;
        }

        /// <summary>
        /// Returns the first registered factory assignable to T, or default(T) when there is none.
        /// Each data-type entry points to a different factory, so for example
        /// GetFactory&lt;PetsFactory&gt; yields _petsFactory.
        /// </summary>
        public T GetFactory<T>()
        {
            return _factoriesByDataType.Values.OfType<T>().FirstOrDefault();
        }
    }
}

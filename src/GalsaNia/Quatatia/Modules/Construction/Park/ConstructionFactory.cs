/*
 * Builds construction site entities from a construction plan template and its saved data, adding
 * construction-specific behaviour on top of the generic factory's setup. ModifyData seeds the
 * saved resource list from the plan when none was loaded. AddModules then attaches placement,
 * data, worker assignment, worker path and pin modules, sharing one ConstructionDataProvider
 * between them, and finally marks the occupied cells.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Construction.Park {
	public class ConstructionFactory : GenericFactory<VOConstructionPlan, VOConstruction> {
		private IInstanceManager _instanceManager;
		private IFoodManager _foodManager;

		public ConstructionFactory(IInstanceManager instanceManager, IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager) : base(messageBus, "construction", executionBatchManager, soundManager) {
			_instanceManager = instanceManager;
			// The food manager is fetched from the global service locator and is only handed on to
			// the working place assignment module.
			_foodManager = ServiceLocator.Instance.GetService<IFoodManager>();
		}

		protected override void ModifyData(VOConstructionPlan template, VOConstruction data) {
			base.ModifyData(template, data);
			// Only data without a resource list is seeded, so a loaded list keeps its counts; each
			// plan resource becomes one entry, e.g. a plan needing 5 of a product gives needed 5
			// with count and processed left at 0.
			if (data.Resources == null) {
				data.Resources = new List<VOConstructionResource>();
				foreach (VOConstructionPlanResource resource in template.Resources) {
					data.Resources.Add(new VOConstructionResource { needed = resource.Count, product_id = resource.ProductId });
				}
			}
		}

		protected override void AddModules(GameEntity entity, VOConstructionPlan plan, VOConstruction data, GameObjectDefinition gameObjectDefinition) {
			base.AddModules(entity, plan, data, gameObjectDefinition);

			// The worker activity defaults to lumbering_working and is replaced by the
			// workeractivity of the first component whose state is working.
			string worker = "lumbering_working";
			foreach(var def in gameObjectDefinition.Components) {
				if (def.state == "working") {
					worker = def.workeractivity;
					break;
				}
			}

			entity.AddModule(new ConstructionPlacableModule(entity, _instanceManager));
			ConstructionDataProvider dataProvider = new ConstructionDataProvider(entity, plan, data);
			entity.AddModule(dataProvider);
			// The same data provider fills both data arguments of the assignment module.
			entity.AddModule(new WorkingPlaceAssignmentModule(dataProvider, dataProvider, _instanceManager.Current.PathNetwork, worker, _messageBus, _foodManager));
			entity.AddModule(new WorkingPlacePathModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.AssignedDudes, null));
			entity.AddModule(new PinModule(_messageBus, _instanceManager));

			// Blocking cells are set last, after every module is attached.
			SetBlockingCells(entity);
		}
	}
}

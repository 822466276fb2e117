/*
 * Guides the player to a source of a product by trying three kinds of source in a fixed order: a
 * production recipe, then a material supplier, then an animal. For a recipe it either focuses an
 * existing production building and opens its production window, or opens the construction window
 * for that building's plan. For a supplier or an animal it focuses the first matching live entity
 * and shows highlight arrows over it. Each branch returns once its kind of source matches, so
 * later kinds are never considered. Services are fetched from the ServiceLocator on every Do call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Items.Products.Tasks
{
    /// <summary>
    /// Task action bound to one product template. Every effect reaches the UI as messages published
    /// on the bus given to the constructor.
    /// </summary>
    public class ProductTaskAction : ITaskAction
    {
        protected IProductTemplate _product;
        protected IMessageBus _bus;

        public ProductTaskAction(IProductTemplate product, IMessageBus bus)
        {
            _product = product;
            _bus = bus;
        }        
        

        /// <summary>
        /// Virtual so subclasses can replace the guidance. It reads the current instance's
        /// entities, not necessarily the player's own park.
        /// </summary>
        public virtual void Do()
        {
            IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            IEntityManager em = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;

            // With no conversion the product is not built anywhere, so the search falls through to
            // suppliers and animals.
            IProductConversion conversion = ServiceLocator.Instance.GetService<IProductionManager>().GetConversion(_product);
            if (conversion != null)
            {
                String productionBuilding = conversion.BuildingId;

                // Takes the first building whose template id equals the conversion's building id.
                // If several such buildings exist, only the first one enumerated is used.
                GameEntity building = em.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Template.id == productionBuilding);

                Navigate navigate = null;
                if (building != null)
                {
                    ProductionWindowAction action = new ProductionWindowAction(building.GetModule<BuildingDataProvider>(), ProductionWindowState.Selection, conversion);
                    navigate = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                    // The focus message is published before the navigate message, so the camera
                    // moves to the building before the window opens.
                    _bus.Publish(new FocusMessage(building.Spatial.CenterCell, this));
                }
                else
                {
                    // No such building is placed, so the plan id for the building template opens
                    // the construction window instead.
                    string planId = factoryManager.GetPlanIdForTemplateId(productionBuilding);
                    ConstructionWindowAction action = new ConstructionWindowAction(planId, ConstructionCategory.Building);
                    navigate = new Navigate(this, typeof(ConstructionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                }
                _bus.Publish(navigate);
                // Returns here so a produced product never points to suppliers or animals.
                return;
            }

            // Picks the first supplier template whose product list contains this product. Ids are
            // cast to string and compared by value.
            VOMaterialSupplierTemplate materialSupplierTemplate = factoryManager.GetFactory<MaterialSupplierFactory>().Templates.GetTemplates().FirstOrDefault(e => e.Products.Any(product => (string)product.product_id == (string)_product.Id));
            if (materialSupplierTemplate != null)
            {
                IExtensionManager extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
                // A supplier counts only if it has quarries left, is not hidden and occupies at
                // least one unlocked cell. Suppliers that are fully locked, exhausted or hidden
                // are skipped.
                var entities = em.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Where(e => (string)e.GetModule<MaterialSupplierDataProvider>().Template.id.Value == (string)materialSupplierTemplate.id && e.GetModule<MaterialSupplierDataProvider>().QuarriesLeft > 0 && e.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y)) && !e.GetModule<MaterialSupplierDataProvider>().IsHidden);
                GameEntity entity = entities.FirstOrDefault();
                if (entity != null)
                {
                    _bus.Publish(new FocusMessage(entity.Spatial.CenterCell, this));

                    List<GameEntity> entities2 = new List<GameEntity> { entity };
                    _bus.Publish(new ShowEntityHighlightArrowsMessage(this, entities2, null, null, new Vector3(0f, 160f)));
                }

                // Returns even when no entity qualifies, so a matching supplier template stops the
                // animal search and nothing is published.
                return;
            }

            // An animal template matches when its loot or its collect results yield the product.
            // Either info block may be null and is then ignored.
            VOAnimalTemplate animalTemplate = factoryManager.GetFactory<AnimalFactory>().Templates.GetTemplates().FirstOrDefault(e => (e.LootInfo != null && e.LootInfo.Loot.Any(loot => (string)loot.product_id == (string)_product.Id)) || (e.CollectInfo != null && e.CollectInfo.Results.Any(result => (string)result.ProductId == (string)_product.Id)));
            if (animalTemplate != null)
            {
                // Only living animals of that template are candidates.
                GameEntity entity = em.GetEntitiesOfType(GameEntityTypeStone.ANIMALS).FirstOrDefault(e => e.GetModule<AnimalDataProvider>().Template.id == (string)animalTemplate.id && e.GetModule<AnimalDataProvider>().Alive);
                if (entity != null)
                {
                    _bus.Publish(new FocusMessage(entity.Spatial.CenterCell, this));

                    List<GameEntity> entities = new List<GameEntity> { entity };
                    _bus.Publish(new ShowEntityHighlightArrowsMessage(this, entities, null, null, new Vector3(0f, 160f), true));
                }

                // Returns even when no living animal was found, and then nothing is published.
                return;
            }
        }
    }
}

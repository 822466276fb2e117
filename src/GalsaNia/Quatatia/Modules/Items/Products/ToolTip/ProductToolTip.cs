/*
 * Tooltip view for a product. It shows the product's image, title and description. If the product
 * has a conversion, it lists the input products, each with the required quantity and the player's
 * owned count, plus the producing building. Otherwise it hides the building block and checks the
 * player's own park for a usable material supplier. If there is none, it counts down to the
 * earliest supplier respawn, refreshed on each tick. Services and the list provider are created in
 * OnAwake, so SetData and FocusBuilding depend on it having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Scripts;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip
{
    public class ProductToolTip : BaseToolTipView<ProductToolTipConfig>
    {
        public ProductImage ProductImage;
        public Text Title;
        public Text Description;
        public GameObject BuildingInfos;
        public Image Building;
        public Text BuildingName;

        public ListConfig FromProductsList;

        public GameObject TimeInfo;
        public Text TimeLabel;

        public Text TxtClothingInfo;
        
        /// <summary>
        /// Fills FromProductsList rows, one row per source product. Created once in OnAwake and
        /// bound to UpdateProduct.
        /// </summary>
        private ListProvider<ProductUserCount, ProductQuantity> _fromProductsContentProvider;

        private IProductionManager _productionManager;
        private IProductManager _productManager;
        private IFactoryManager _factoryManager;

        protected override void OnAwake()
        {
            base.OnAwake();

            _productionManager = ServiceLocator.Instance.GetService<IProductionManager>();
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();

            // The null check keeps the existing provider if OnAwake runs again.
            if (_fromProductsContentProvider == null)
            {
                _fromProductsContentProvider = new ListProvider<ProductUserCount, ProductQuantity>(FromProductsList)
                    {
                        UpdateDelegate = UpdateProduct
                    };
            }
        }

        /// <summary>
        /// The image, title and description fields are optional and skipped when unassigned. Which
        /// of the building block or the respawn timer is shown depends on whether a conversion
        /// exists.
        /// </summary>
        public override void SetData(ProductToolTipConfig data)
        {
            if (ProductImage != null)
            {
                ProductImage.Product = data.Product;
            }

            if (Title != null)
            {
                Title.text = data.Product.Translation;
            }

            if (Description != null)
            {
                Description.text = data.Product.DescriptionTranslation;
            }

            IProductConversion conversion = _productionManager.GetConversion(data.Product);
            List<ProductUserCount> sources = new List<ProductUserCount>();
            if (conversion != null)
            {
                foreach (IProductConversionEntry entry in conversion.ProductSources)
                {
                    // Each recipe input becomes a row. Count is the quantity the recipe needs and
                    // UserCount is how many the player holds. For example, a recipe needing 3 wood
                    // while the player owns 10 gives Count 3 and UserCount 10.
                    sources.Add(new ProductUserCount() { Product = entry.Product, Count = entry.Quantity, UserCount = _productManager.GetProductCount((string)entry.Product.Id) });
                }
                _fromProductsContentProvider.UpdateData(sources);

                if (BuildingInfos != null)
                {
                    // The building is resolved from the conversion's building id. Its icon and its
                    // localised name both come from the template's construction plan id, the name
                    // through the key construction_plan_<plan id>_name.
                    VOParkObjectTemplate template = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<BuildingFactory>().GetTemplate(conversion.BuildingId);
                    
                    BuildingInfos.SetActive(true);

                    Building.sprite = VOConstructionPlan.GetIcon(template.construction_plan_id, true);
                    BuildingName.text = Loca.Get("construction_plan_" + template.construction_plan_id + "_name");
                }
            } else
            {
                if (BuildingInfos != null)
                {
                    BuildingInfos.SetActive(false);
                }

                IExtensionManager extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
                IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
                // This is a lazy query. Both loops below enumerate it, so the template filter runs
                // again each time.
                IEnumerable<VOMaterialSupplierTemplate> materialSupplierTemplates = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<MaterialSupplierFactory>().Templates.GetTemplates().Where(e => e.Products.Any(product => (string)product.product_id == (string)data.Product.Id));
                bool hasSupplier = false;
                foreach (VOMaterialSupplierTemplate template in materialSupplierTemplates)
                {
                    // hasSupplier is overwritten for each template, and the loop breaks on the
                    // first true. After the loop it is true exactly when some template has a
                    // usable entity in the player's own park. Usable means quarries left, at least
                    // one unlocked cell and not hidden.
                    hasSupplier = instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.MATERIAL_SUPPLIER).Any(ent => ent.GetModule<MaterialSupplierDataProvider>().Template.id == (string)template.id && ent.GetModule<MaterialSupplierDataProvider>().QuarriesLeft > 0 && ent.Spatial.OccupiedCells.Any(cell => extensionManager.IsPositionUnlocked(cell.X, cell.Y)) && !ent.GetModule<MaterialSupplierDataProvider>().IsHidden);
                    if (hasSupplier)
                    {
                        break;
                    }
                }

                if (!hasSupplier)
                {
                    // Respawn remainings are keyed by supplier template id value. Templates with
                    // no entry are skipped.
                    var remainingTimes = instanceManager.Own.ParkManager.ParkData.MaterialSupplierRespawnRemainings;
                    VOMaterialSupplierRespawnRemaining shortestRemaining = null;

                    foreach (VOMaterialSupplierTemplate template in materialSupplierTemplates)
                    {
                        if (!remainingTimes.ContainsKey(template.id.Value))
                        {
                            continue;
                        }

                        VOMaterialSupplierRespawnRemaining remaining = remainingTimes[template.id.Value];
                        // Keeps the smallest remaining time. For example, templates with 120 and
                        // 45 remaining leave the 45 entry.
                        if (shortestRemaining == null || remaining.Remaining < shortestRemaining.Remaining)
                        {
                            shortestRemaining = remaining;
                        }
                    }

                    if (shortestRemaining != null)

                    {
                        if (TimeInfo != null)
                        {
                            TimeInfo.SetActive(true);
                        }

                        // The relative remaining time becomes an absolute epoch time, so later
                        // ticks can count down without re-reading park data. UpdateTime then shows
                        // it at once.
                        this._respawnTime = EpochTime.FromDelta(shortestRemaining.Remaining);
                        UpdateTime();
                    }
                }
            }

            // The clothing line appears only for equipment that also carries clothing data. It
            // joins the localised label with the localised clothing_type_<type> key. Every other
            // product hides the line.
            if (data.Product.HasExtensionData<IEquipmentTemplate>())
            {
                IEquipmentTemplate equipment = data.Product.GetExtensionData<IEquipmentTemplate>();
                if (equipment.HasExtensionData<IClothingTemplate>())
                {
                    TxtClothingInfo.text = Loca.Get("label_clothing_type") + " " +  Loca.Get("clothing_type_" + equipment.GetExtensionData<IClothingTemplate>().ClothingType);
                } else
                {
                    TxtClothingInfo.gameObject.SetActive(false);
                }
            } else
            {
                TxtClothingInfo.gameObject.SetActive(false);
            }
        }

        
        /// <summary>
        /// Row binder for the source list. It hands the whole ProductUserCount to the row view. It
        /// is virtual so subclasses can bind rows differently.
        /// </summary>
        protected virtual void UpdateProduct(ProductQuantity vm, ProductUserCount data)
        {
            vm.ProductCount = data;
        }

        /// <summary>
        /// Does nothing unless BuildingInfos is assigned. It re-derives the conversion from the
        /// config returned by GetData. Any open production window is closed before the camera
        /// focuses the building and the new production window opens. Without the building it opens
        /// the construction window for the plan. The tooltip is hidden afterwards.
        /// </summary>
        public void FocusBuilding()
        {
            if (BuildingInfos != null)
            {
                IMessageBus messageBus = ServiceLocator.Instance.GetService<IMessageBus>();

                ProductToolTipConfig data = (ProductToolTipConfig) GetData();
                
                IProductConversion conversion = _productionManager.GetConversion(data.Product);

                String productionBuilding = conversion.BuildingId;

                IEntityManager em = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
                GameEntity building = em.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Template.id == productionBuilding);

                Navigate navigate = null;
                if (building != null)
                {
                    ProductionWindowAction action = new ProductionWindowAction(building.GetModule<BuildingDataProvider>(), ProductionWindowState.Selection, conversion);
                    navigate = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                    
                    messageBus.Publish(new Navigate(this, typeof(ProductionWindow), NavigateAction.Close, WindowMode.RessourcesUsable, null, true));
                    messageBus.Publish(new FocusMessage(building.Spatial.CenterCell, this));
                }
                else
                {
                    string planId = _factoryManager.GetPlanIdForTemplateId(productionBuilding);
                    ConstructionWindowAction action = new ConstructionWindowAction(planId, ConstructionCategory.Building);
                    navigate = new Navigate(this, typeof(ConstructionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                }

                messageBus.Publish(navigate);
                ToolTipManager.Instance.HideToolTip();
            }
        }

        /// <summary>
        /// Target moment of the supplier respawn countdown. It is null while no countdown runs.
        /// </summary>
        private EpochTime _respawnTime;

        /// <summary>
        /// When the target time has passed and TimeInfo exists, this hides the time block and
        /// clears both TimeLabel and _respawnTime. Every later call then returns at the first
        /// check.
        /// </summary>
        private void UpdateTime()
        {
            if (TimeLabel != null && _respawnTime != null)
            {
                if (_respawnTime.GetRemainingSeconds() <= 0L && TimeInfo != null)
                {
                    TimeInfo.SetActive(false);
                    TimeLabel = null;
                    _respawnTime = null;
                    return;
                }
                
                // Shows the remaining seconds as a time-span string, rewritten on every tick.
                TimeLabel.text = DateUtils.timeSpanString(_respawnTime.GetRemainingSeconds());
            }
        }

        protected override void OnTick()
        {
            base.OnTick();
            // Keeps the respawn countdown moving while the tooltip is open.
            UpdateTime();
        }
    }
}

/*
 * Shows one construction plan as a shop tile. The tile has an icon, a localized name and
 * description, a built-versus-limit counter and the plan's resource costs as prices. Its buy
 * button is enabled only when the build limit isn't reached and every required resource is in
 * stock. Assigning Plan runs Refresh at once, and a null plan hides the tile. The services
 * resolved in registerServices must be ready before a non-null plan is assigned, because Refresh
 * and GetBuildsCurrent read them.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopConstructionViewModel : ShopBaseViewModel
    {
        public Text CountLabel;

        private IConstructionPlan _plan;

        /// <summary>
        /// The setter always refreshes, even when the same plan is assigned again. This is how a
        /// parent re-syncs the tile.
        /// </summary>
        public IConstructionPlan Plan
        {
            get { return _plan; }
            set
            {
                _plan = value;
                Refresh();
            }
        }

        private IProductManager _productManager;
        private IInstanceManager _instances;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _instances = _serviceLocator.GetService<IInstanceManager>();
        }

        protected override void Refresh()
        {
            // A null plan hides the tile and skips everything below, so no field is read from a
            // missing plan.
            if (Plan == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // The price list is rebuilt from GetPrices, which turns the plan's resources into
            // ProductPrice entries.
            base.Refresh();

            Icon.sprite = VOConstructionPlan.GetIcon(Plan.Id, true);

            // Localization keys are built from the plan id, for example "construction_plan_" + id
            // + "_name".
            Name.text = Loca.Get("construction_plan_" + Plan.Id.Value + "_name");
            Description.text = Loca.Get("construction_plan_" + Plan.Id.Value + "_info_text");

            var limitReached = false;
            // A negative MaxCount means no limit: the counter is blanked and the limit never
            // blocks buying. With MaxCount 3 and three placed objects from this plan, the label
            // reads "3/3", limitReached is true and the button is disabled.
            if (Plan.MaxCount >= 0)
            {
                var current = GetBuildsCurrent();
                limitReached = current >= Plan.MaxCount;
                CountLabel.text = string.Format("{0}/{1}", current, Plan.MaxCount);
            }
            else
            {
                CountLabel.text = string.Empty;
            }

            // All returns true for a plan with no resources, so then only the build limit decides.
            // Each resource is checked on its own against the owned product count.
            ButtonBuy.interactable = !limitReached && Plan.Resources.All(e => _productManager.GetProductCount(e.ProductId) >= e.Count);
        }

        protected override IEnumerable<IBasePrice> GetPrices()
        {
            var l = new List<IBasePrice>();

            // One price entry per resource, in the plan's resource order. The resource count is
            // cast to uint for Amount.
            foreach (var resource in Plan.Resources)
            {
                l.Add(new ProductPrice()
                {
                    ProductId = resource.ProductId,
                    Amount = (uint) resource.Count
                });
            }

            return l;
        }

        /// <summary>
        /// Counts entities in the player's own instance whose ParkObjectDataProvider template
        /// refers to this plan's id. Entities without that module are skipped.
        /// </summary>
        public int GetBuildsCurrent()
        {
            return
                _instances.Own.EntityManager.GetEntities()
                    .Count(
                        e =>
                            e.HasModule<ParkObjectDataProvider>() &&
                            e.GetModule<ParkObjectDataProvider>().Template.construction_plan_id == Plan.Id);
        }
    }
}

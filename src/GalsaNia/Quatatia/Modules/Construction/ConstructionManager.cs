/*
 * Manages the construction lifecycle of park objects. It lists the construction plans held by the
 * construction factory and starts a construction after a premium-resource check. A start either
 * adds materials directly or offers to buy the missing products first. Finishing replaces the site
 * entity with the finished object, reusing the site's cell and flip, and hands the site's assigned
 * employees' work times to the create command. It then removes the site and publishes
 * FinishedConstructionMessage. InitializeSelf must run before ConstructionFinished, because only
 * it sets the entity manager used to remove the site.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction.Commands;
using GalsaNia.Quatatia.Modules.Construction.Messages;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Modules.EventBuildings.messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Util;
using UnityEngine;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Construction
{
    public class ConstructionManager : InitializableService, IConstructionManager
    {
        private IFactoryManager            _factoryManager;
        private IEntityManager             _entityManager;
        private IEmployeeManager           _employeeManager;
        private IProductManager            _productManager;
        private IPaymentManager            _paymentManager;
        private ICoroutineStarter          _coroutineStarter;


        public ConstructionManager(IMessageBus            bus,
                                   IFactoryManager        factoryManager,
                                   IEmployeeManager       employeeManager,
                                   ITaskFactory           taskFactory,
                                   IMessageBus            messageBus,
                                   IPaymentManager        paymentManager, 
                                   IProductManager        productManager,
                                   ICoroutineStarter      coroutineStarter)
            :base(bus)
        {
            this._factoryManager          = factoryManager;
            this._employeeManager         = employeeManager;
            this._paymentManager         = paymentManager;
            this._productManager         = productManager;
            this._coroutineStarter       = coroutineStarter;
        }

        public override int PriorityNum
        {
            get
            {
                return 7;
            }
        }
        protected override void DeInitializeSelf()
        {
        }
        protected override void InitializeSelf()
        {
            // The entity manager comes from the own instance at initialize time, not from the
            // constructor, and IsInitializedSelf is set only once it is available.
            this._entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;
            this.IsInitializedSelf = true;
        }

        public IEnumerable<IConstructionPlan> ConstructionPlans
        {
            get
            {
                // Read fresh on every access, and the factory's templates are cast to
                // IConstructionPlan, so a template that is not a plan would throw while
                // enumerating.
                return _factoryManager.GetFactory<ConstructionFactory>().Templates.GetTemplates().Cast<IConstructionPlan>();
            }
        }

        public IConstructionPlan GetPlan(string planId)
        {
            // Linear search through all plans, returning null when no plan has the id and the
            // first match if ids repeat.
            return ConstructionPlans.FirstOrDefault(p => p.Id == planId);
        }

        public GameEntity ConstructionFinished(ConstructionDataProvider constructionDataProvider)
        {

            // The id is created up front because it is used both as the finished entity's id and
            // as NewId in the create command.
            MongoId newId = MongoId.CreateNew();
            constructionDataProvider.PlayEffect("3DFirework");
            GameEntity result = this._factoryManager.CreateNewEntityFromPlan(constructionDataProvider.Template, new VOParkObject
            {
                id = newId,
                cell_x = constructionDataProvider.Owner.Spatial.Cell.X,
                cell_y = constructionDataProvider.Owner.Spatial.Cell.Y,
                flipped = constructionDataProvider.Owner.Spatial.Flipped,
                Rotation = 0f,
                Scale = 1f
            });
            // On a null result the site stays in place, apart from the played effect, yet the
            // finished message is still published with null and null is returned.
            if (result != null)
            {
                WorkingPlaceAssignmentModule workingPlaceAssignmentModule = constructionDataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>();
                // Employees are unassigned from the site before it is removed, and the work times
                // this returns are handed to the create command.
                var workTimes = this._employeeManager.UnassignAll(workingPlaceAssignmentModule.CurrentAssignedEmployees);
                constructionDataProvider.Data.CompletionTime = null;
                ParkObjectDataProvider parkObjectDataProvider = result.GetModule<ParkObjectDataProvider>();
                var createEntityCommand = parkObjectDataProvider.CreateEntityCommand();
                // ConstructionId ties the command to the site being replaced, and NewId ties it to
                // the entity just created.
                createEntityCommand.ConstructionId = constructionDataProvider.Data.id;
                createEntityCommand.NewId = newId;
                createEntityCommand.WorkTimes = workTimes;
                
                createEntityCommand.Execute();

                // The site is removed only after the command has executed and the work times were
                // collected from its assignment module.
                this._entityManager.RemoveEntity(constructionDataProvider.Owner);

                result.CurrentState = GameEntityState.ACTIVE;
            }
            
            this._bus.Publish(new FinishedConstructionMessage(this, result));
            return result;
        }

        public GameEntity CreateConstructionForFree(string templateId, Cell origin)
        {
            // Unlike ConstructionFinished, no flip is set, no payment or materials are involved,
            // and the entity goes straight to ACTIVE. An unknown templateId gives a null plan from
            // GetPlan, which is passed on as is.
            MongoId newId = MongoId.CreateNew();
            IConstructionPlan plan = this.GetPlan(templateId);
            GameEntity ge = this._factoryManager.CreateNewEntityFromPlan(plan,new VOParkObject
            {
                id = newId,
                cell_x = origin.X,
                cell_y = origin.Y,
                Rotation = 0f,
                Scale = 1f
            });
            ge.CurrentState = GameEntityState.ACTIVE;
            return ge;
        }

        public IEnumerable<ProductCount> GetMissingProducts(VOConstruction construction)
        {
            var productCounts = new List<ProductCount>();
            foreach (VOConstructionResource entry in construction.Resources)
            {
                // Count is needed minus already delivered: needed 10 and count 4 give 6. Complete
                // entries give 0 and are still listed, so the product manager decides what is
                // really missing.
                productCounts.Add(new ProductCount
                {
                    Count = entry.needed - entry.count,
                    Product = _productManager.GetTemplate(entry.product_id)
                });
            }

            return _productManager.GetMissingProducts(productCounts);
        }

        public void StartConstruction(ConstructionDataProvider construction, bool showResourceEffect = true)
        {
            // Find Premium Resource
            IEnumerable<VOConstructionResource> premiumResources = construction.Data.Resources.Where(entry => entry.product_id == ProductManager.PRODUCT_CURRENCY_PREMIUM);
            bool containsPremiumResource = premiumResources.Any();
            // The cost is the full needed amount of the first premium entry, not needed minus
            // count: needed 50 and count 20 still give 50. With no premium entry the cost is 0.
            uint premiumCost = (uint)(containsPremiumResource ? premiumResources.First().needed : 0);

            // The real start runs only through this callback, so ValidatePremiumResource decides
            // whether it runs at all.
            _productManager.ValidatePremiumResource("construction", containsPremiumResource, premiumCost, () =>
            {
                _StartConstruction(construction, showResourceEffect);
            });
        }

        private void _StartConstruction(ConstructionDataProvider construction, bool showResourceEffect)
        {
            // The missing products are worked out before any add command is built or run, so they
            // reflect the stock at the time of the call.
            IEnumerable<ProductCount> missingproducts = GetMissingProducts(construction.Data);

            List<ICommand> cmds = new List<ICommand>();

            foreach (VOConstructionResource entry in construction.Data.Resources)
            {
                IProductTemplate product = _productManager.GetTemplate(entry.product_id);
                // Each command adds only the missing part, needed minus count.
                AddMaterialCommand addCmd = new AddMaterialCommand(_bus, construction, product, entry.needed - entry.count);
                cmds.Add(addCmd);
            }
            // A missing product with price 0 cannot be bought, so the whole start is refused with
            // an error popup and none of the add commands run.
            if (missingproducts.Any(e => e.Product.Price == 0))
            {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("may_not_buy_product_popup_content"), Loca.Get("may_not_buy_product_popup_title"), "error"));
            }
            else if (missingproducts.Any())
            {
                // These entries tag the purchase with the construction working-place type and the
                // plan id.
                var reservedIdDictionary = new Dictionary<string, object>();
                reservedIdDictionary.Add("object_type", WorkingPlaceType.CONSTRUCTION.TypeString);
                reservedIdDictionary.Add("object_id", construction.Template.construction_plan_id);
                // The add commands are handed to the buy command instead of being executed here.
                var buyCommand = new Items.Products.Commands.BuyMissingProductsCommand(missingproducts, cmds, reservedIdDictionary);
                buyCommand.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"), Loca.Get("popup_buy_missing_resources_construction"), delegate (INotification notification)
                {
                    // This runs only when the popup is confirmed, and the effects start as soon as
                    // ExecuteRequest returns.
                    _paymentManager.ExecuteRequest(buyCommand);
                    if (showResourceEffect)
                    {
                        _coroutineStarter.StartCoroutine(ShowAddResourceEffects(construction));
                    }
                }, "berateradon");
            }
            else
            {
                // Nothing is missing, so every material add runs immediately.
                cmds.ForEach(cmd => cmd.Execute());
                if (showResourceEffect)
                {
                    _coroutineStarter.StartCoroutine(ShowAddResourceEffects(construction));
                }
            }
        }

        private IEnumerator ShowAddResourceEffects(ConstructionDataProvider construction)
        {
            Vector3 position = new Vector3();
            // The effects are anchored at the barycenter of the occupied cells, and grid y maps to
            // world -z: a barycenter of (4, 6) gives world (4, 0, -6) before conversion to UI
            // space.
            construction.Owner.Spatial.OccupiedCells.CalcBarycenter(out position.x, out position.y);
            Vector3 uiPosition = WorldGUIUtils.World2UIPosition(new Vector3(position.x, 0, -position.y), "UI - Infos/Pins");
            // One effect is shown per resource entry, complete ones included, 0.3 s apart, so
            // three entries take about 0.9 s.
            foreach (VOConstructionResource resource in construction.Data.Resources)
            {
                _bus.Publish<ShowAddResourceEffectMessage>(new ShowAddResourceEffectMessage(this, ProductUtils.GetProductImageSprite(_productManager.GetTemplate(resource.product_id)), uiPosition));
                yield return new WaitForSeconds(0.3f);
            }
            yield break;
        }
    }
}

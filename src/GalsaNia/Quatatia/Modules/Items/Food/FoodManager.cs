/*
 * Tracks the park's food supply and how fresh each owned food product is. Product templates that
 * carry food data become VOFoodTemplate entries, and user products in the food category become
 * VOFood entries. The two are linked by product id in whichever order they arrive. On each
 * simulation step, once the food feature is unlocked, every food entry loses durability and
 * spoiled fresh food is swapped in the product manager for its rotten counterpart. The constructor
 * registers the fillFood task type, and InitializeSelf resolves the simulator and other services
 * and subscribes to the bus. Every actual change of current or maximum food publishes a
 * FoodChangedMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public class FoodManager : InitializableService, ISimulationListener, IFoodManager, IProductTemplateExtender
    {
        /// <summary>
        /// Unlock id checked in AdvanceSimulation; while it is locked, food neither spoils nor
        /// rots.
        /// </summary>
        public const string FEATURE_FOOD = "feature_food";

        #region Fields and Properties

        private ParkSimulator _parkSimulator;

        /// <summary>
        /// Only written through the CurrentFood and MaxFood setters so that every change is
        /// published; the maximum stays 100 until a park message or a max-food call replaces it.
        /// </summary>
        private float _currentFood;
        private float _maxFood = 100;
        /// <summary>
        /// Food data per product template, appended in GetExtensionData and searched linearly by
        /// Id.
        /// </summary>
        private readonly List<VOFoodTemplate> _templates;
        /// <summary>
        /// Owned food entries matched by ProductId; duplicates are not checked and lookups take the
        /// first match.
        /// </summary>
        private readonly List<VOFood> _userFood;

        private readonly IProductManager _productManager;
        private IEmployeeManager _employeeManager;
        private IUnlockManager _unlockManager;
        private readonly IInstanceManager _instanceManager;

        #endregion

        public FoodManager(IMessageBus bus, IProductManager productManager, ITaskFactory taskFactory, IInstanceManager instanceManager, IUnlockManager unlockManager) :
            base(bus)
        {
            _productManager = productManager;
            _instanceManager = instanceManager;

            _templates = new List<VOFoodTemplate>();
            _userFood = new List<VOFood>();

            _unlockManager = unlockManager;

            // The task target is parsed from the "amount" parameter, so a missing or non-numeric
            // value throws here. FillFoodProgress reads progress from CurrentFood, and
            // FillFoodTrigger re-evaluates the task on every food change.
            taskFactory.AddTaskCreationHandler("fillFood", (taskParams, startCount, active) =>
            {
                var task = new CountingTask(Single.Parse(taskParams["amount"]), startCount, active, new Tasks.FillFoodProgress(this));
                task.AddTrigger(new Tasks.FillFoodTrigger(bus));
                task.IconProvider = new Modules.Tasks.TaskIconProvider.TaskIconImageProvider("icon_food_needed");
                return task;
            });
        }

        #region BaseClassImplementations

        public override GalsaNia.Core.Application.InitPriority Priority { get { return InitPriority.Immediate; } }
        public override int PriorityNum { get { return 3; } }

        /// <summary>
        /// Only the simulator listener is removed here; OnDeInit empties the lists when the
        /// application deinitializes. The null check covers deinitializing before InitializeSelf
        /// ran.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            if (_parkSimulator != null)
            {
                _parkSimulator.DeregisterSimulationListener(this);
            }
        }

        private void OnDeInit(DeInitializeApplicationMessage msg)
        {
            _userFood.Clear();
            _templates.Clear();
        }

        protected override void InitializeSelf()
        {
            // The locator must already hold these services when this one initializes.
            _parkSimulator = ServiceLocator.Instance.GetService<ParkSimulator>();
            _employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            _parkSimulator.RegisterSimulationListener(this);

            _productManager.RegisterProductInfoHandler(this);

            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInit));

            IRewardManager rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
            // The setter publishes FoodChangedMessage only if the value changed; RefillFoodMessage
            // is published every time.
            rewardManager.AddRewardHandler(RewardType.RefillFood, rewardParams =>
            {
                CurrentFood = MaxFood;

                _bus.Publish(new RefillFoodMessage(this));
            });

            IsInitializedSelf = true;
        }

        public IUnlockManager GetUnlockManager()
        {
            return _unlockManager;
        }

        #endregion

        #region ISimulationListener implementations

        public void AdvanceSimulation(ParkState state)
        {
            if (_unlockManager.IsObjectUnlocked(FEATURE_FOOD))
            {
                _userFood.ForEach(food =>
                {
                    // Durability is clamped at -Epsilon rather than falling further, e.g. 3 minus
                    // spoilage 5 gives -Epsilon.
                    food.Durability = Math.Max(-float.Epsilon, food.Durability - state.FoodSpoilage);
                });

                // Rotted means spoiled, having a rotten counterpart and still in stock; the array
                // snapshot keeps the loop below independent of later changes to _userFood.
                IEnumerable<VOFood> rottedFood = _userFood.Where(food => food.Durability <= float.Epsilon && food.Template.IsFreshFood && food.UserProduct.Count > 0).ToArray();
                foreach (VOFood food in rottedFood)
                {
                    // The whole stack is converted, e.g. 7 spoiled items remove 7 of the product
                    // and add 7 of the rotten template.
                    int amount = food.UserProduct.Count;
                    _productManager.RemoveProduct(food.UserProduct.ProductTemplate, amount);
                    _productManager.AddProduct(food.Template.RottenProductTemplate, amount);
                }

                // Published on every step while the feature is unlocked, whether or not anything
                // rotted.
                _bus.Publish(new FoodSpoilageChangedMessage(this));
            }
        }

        public void UpdateSimulation()
        {
        }

        #endregion

        #region IFoodManager implementations
        public void UpdateFood(IFoodUpdate update)
        {
            CurrentFood = update.CurrentFood;
        }

        private void PublishFoodChanged()
        {
            _bus.Publish(new FoodChangedMessage(this, _currentFood, _maxFood));
        }

        public float CurrentFood
        {
            get { return _currentFood; }
            private set
            {
                // Exact float comparison, so assigning the same value publishes nothing.
                if (_currentFood != value)
                {
                    _currentFood = value;
                    PublishFoodChanged();
                }
            }
        }

        public float MaxFood
        {
            get { return _maxFood; }
            private set
            {
                if (_maxFood != value)
                {
                    _maxFood = value;
                    PublishFoodChanged();
                }
            }
        }
        #endregion

        #region IProductTemplateExtender implementations

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            // Templates without "food_value" are not food and get no extension. When it is
            // present, "durability" and "spoilage" must also be present and numeric, or reading
            // them throws.
            if (data["food_value"] != null)
            {
                float foodValue = Single.Parse(data["food_value"].ToString());
                VOFoodTemplate foodTemplate = new VOFoodTemplate
                {
                    FoodValue = foodValue,
                    Id = template.Id,
                    Durability = Single.Parse(data["durability"].ToString()),
                    Spoilage = Single.Parse(data["spoilage"].ToString())
                };
                if (data["rotten_identifier"] != null)
                {
                    foodTemplate.RottenFoodId = data["rotten_identifier"].ToString();
                    // Whether IsFreshFood is true depends on this lookup returning a template;
                    // without one, this food never rots.
                    foodTemplate.RottenProductTemplate = _productManager.GetTemplate(foodTemplate.RottenFoodId);
                }

                _templates.Add(foodTemplate);
                // Links the template to any VOFood entry that was created before the template
                // arrived.
                SetTemplateForFood(foodTemplate);
                return foodTemplate;
            }

            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            // Food-category products get an entry with their stored durability, which must be
            // present in the data.
            if (product.ProductTemplate.Categories.Contains(ProductCategory.Food))
            {
                VOFood food = AddNewFood(product, Single.Parse(data["durability"].ToString()));
                return food;
            }

            return null;
        }

        #endregion

        #region Private functions

        private VOFood AddNewFood(IUserProduct product, float durability = 0)
        {
            VOFood food = new VOFood { UserProduct = product, Durability = durability, ProductId = product.ProductId };
            _userFood.Add(food);

            SetTemplateForFood(food);
            return food;
        }

        /// <summary>
        /// Keeps durability as a count-weighted average of existing stock and newly added fresh
        /// stock.
        /// </summary>
        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
            // Only update durability when stocking up
            if (newCount < oldCount)
            {
                return;
            }
            // Only handle food products
            if (!product.ProductTemplate.Categories.Contains(ProductCategory.Food))
            {
                return;
            }

            VOFood food = GetUserFood(product.ProductId);
            if (food == null)
            {
                // Existing stock without an entry is treated as an inconsistent state. Stock
                // coming from zero instead gets a new entry, attached to the product as extension
                // data.
                if (oldCount > 0)
                {
                    throw new InvalidOperationException("Tried to update spoilage of product with 'food' category, but did not found VOFood entry: " + product.ProductId);
                }
                food = AddNewFood(product, 0);
                product.AddExtensionData(food);
            }

            VOFoodTemplate foodTemplate = GetTemplate(food.ProductId);
            if (newCount <= 0)
            {
                food.Durability = 0;
            }
            else if (newCount > oldCount)
            {
                // Example: 2 items at durability 10 plus 2 fresh at template durability 40 gives
                // (20 + 80) / 4 = 25. A new entry from zero stock simply takes the template
                // durability.
                food.Durability = ((food.Durability * oldCount) + (foodTemplate.Durability * (newCount - oldCount))) / newCount;
            }
        }

        /// <summary>
        /// Only the maximum rises; current food is left as it is.
        /// </summary>
        public void IncreaseMaxFood(int amount)
        {
            MaxFood += amount;
        }

        public void DecreaseMaxFood(int amount)
        {
            MaxFood -= amount;

            // Current food is clamped, e.g. max 100 lowered by 20 with current 95 sets current to
            // 80; each setter publishes its own change.
            if (CurrentFood > MaxFood)
            {
                CurrentFood = MaxFood;
            }
        }

        #region Templates & Food

        private void SetTemplateForFood(VOFoodTemplate tpl)
        {
            // Compares the template id against each entry's ProductId.
            VOFood food = GetUserFood(tpl.Id);
            if (food != null)
            {
                food.Template = tpl;
            }
        }

        private void SetTemplateForFood(VOFood food)
        {
            VOFoodTemplate tpl = GetTemplate(food.ProductId);
            if (tpl != null)
            {
                food.Template = tpl;
            }
        }

        private VOFood GetUserFood(string templateId)
        {
            return _userFood.FirstOrDefault(food => food.ProductId == templateId);
        }

        private VOFoodTemplate GetTemplate(string id)
        {
            return _templates.FirstOrDefault(tpl => tpl.Id == id);
        }
        #endregion

        #endregion

        #region Event handling

        private void OnParkReceived(ParkMessage message)
        {
            // Only the player's own park copies its food values; in other parks the local values
            // stay unchanged.
            if (_instanceManager.Current.IsOwn)
            {
                CurrentFood = message.Park.CurrentFood;
                MaxFood = message.Park.MaxFood;
            }
        }
        #endregion
    }
}

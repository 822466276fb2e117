/*
 * View model for a product stack the user owns. Setting UserProduct also sets the base Template.
 * Refresh shows the count, the durability percent for equipment, the spoilage time for fresh food
 * and an info icon when a description exists, and hides all of these when there is no product. A
 * timer started in Init re-runs CalcTime on every tick, so the spoilage text counts down. The
 * class also supplies drag-and-drop data for the owned product. SetUnlockManager must be called
 * before CalcTime reaches fresh food, since that is the only place _unlockManager is set.
 */
using System;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class UserProductViewModel : ProductViewModel, IDragObjectDataProvider
    {
        public Text Count;
        public Text Spoilage;
        public Text Durability;
        public Image ImgInfo;

        public string ProductId
        {
            // Returns an empty string while no template is set.
            get { return Template != null ? Template.Id.Value : string.Empty; }
        }

        private IUserProduct _userProduct;
        public IUserProduct UserProduct
        {
            get { return _userProduct; }
            set
            {
                // Setting null clears both the user product and the base Template, which Refresh
                // treats as the empty state.
                _userProduct = value;
                Template = value != null ? value.ProductTemplate : null;
            }
        }

        private ParkSimulator _parkSimulator;

        protected override void registerServices()
        {
            base.registerServices();
            _parkSimulator = _serviceLocator.GetService<ParkSimulator>();
        }

        protected override void Init()
        {
            base.Init();
            // Starts the base timer whose ticks call OnTimerTick and so refresh the spoilage time.
            StartTimer(1);
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            CalcTime();
        }

        protected override void Refresh()
        {
            base.Refresh();
            
            if (UserProduct == null)
            {
                if (Count != null)
                {
                    Count.gameObject.SetActive(false);
                }

                if (Spoilage != null)
                {
                    Spoilage.gameObject.SetActive(false);
                }
                
                if (Durability != null)
                {
                    Durability.gameObject.SetActive(false);
                }
                
                ImgInfo.gameObject.SetActive(false);
                return;
            }
            
            if (Count != null)
            {
                Count.gameObject.SetActive(true);
                // A stack of 5 shows as 5x.
                Count.text = UserProduct.Count + "x";
            }

            if (Durability != null)
            {
                if (UserProduct.HasExtensionData<IEquipment>())
                {
                    Durability.gameObject.SetActive(true);
                    IEquipment equipment = UserProduct.GetExtensionData<IEquipment>();
                    // The current durability is divided by the template's full durability,
                    // multiplied by 100 and rounded up before the percent sign is added.
                    Durability.text = Math.Ceiling(equipment.Durability / equipment.Template.Durability * 100) + "%";
                } else
                {
                    Durability.gameObject.SetActive(false);
                }
            }

            CalcTime();

            ImgInfo.gameObject.SetActive(!string.IsNullOrEmpty(UserProduct.ProductTemplate.DescriptionTranslation));
        }

        private void CalcTime()
        {
            if (UserProduct == null)
            {
                return;
            }
            
            if (Spoilage != null)
            {
                // Spoilage shows when the stack carries food data and its template either has no
                // food template or marks it as fresh food.
                if (UserProduct.HasExtensionData<IFood>() && (!UserProduct.ProductTemplate.HasExtensionData<IFoodTemplate>() || UserProduct.ProductTemplate.GetExtensionData<IFoodTemplate>().IsFreshFood))
                {
                    Spoilage.gameObject.SetActive(true);
                    IFood food = UserProduct.GetExtensionData<IFood>();
                    // The spoilage time is durability divided by the spoilage rate, floored, then
                    // rounded up to whole minutes in seconds. For example, durability 500 at rate
                    // 2 gives 250, and 250 / 60 = 4.17 rounds up to 5 minutes, so 300.
                    float remaining = (float) Math.Ceiling(Math.Floor(food.Durability / food.Template.Spoilage) / 60) * 60;
                    if (_unlockManager.IsObjectUnlocked((MongoId)"feature_food"))
                    {
                        // Once the food feature is unlocked, the time since the last park
                        // simulation tick is subtracted. For example, 300 with 20 elapsed shows
                        // 280.
                        remaining -= _parkSimulator.TimeSinceLastTick;
                    }
                    Spoilage.text = DateUtils.timeSpanString(remaining);
                }
                else
                {
                    Spoilage.gameObject.SetActive(false);
                }
            }

        }

        public Sprite Sprite
        {
            // The drag sprite comes from the product shown by ProductImage, not from UserProduct.
            get { return ProductUtils.GetProductImageSprite(ProductImage.Product); }
        }

        public object DragSource
        {
            // A drop receives the user product itself as its source.
            get { return UserProduct; }
        }

        public Transform DragObjectPosition
        {
            get { return gameObject.transform; }
        }

        public DragDropControle DragControle
        {
            get
            {
                // Each read builds a new control for the current user product with scrolling at
                // the screen border turned off.
                return new DragDropControle(UserProduct)
                {
                    ShouldScrollAtBorder = false
                };
            }
        }

        /// <summary>
        /// Set only through SetUnlockManager and read only by CalcTime.
        /// </summary>
        private IUnlockManager _unlockManager;

        internal void SetUnlockManager(IUnlockManager unlockManager)
        {
            _unlockManager = unlockManager;
        }
    }
}

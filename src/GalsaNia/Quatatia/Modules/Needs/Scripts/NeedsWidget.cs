/*
 * Keeps a food progress bar in step with IFoodManager, turns fresh-food products dropped on it
 * into food, opens popups to buy food or more capacity, and plays refill effects. registerServices
 * must set the manager fields before Init reads them. A RefillFoodMessage sets IsRefill through
 * PlayRefillEffects, and Update then stretches the moving effect with the bar's fill each frame
 * until the bar is nearly full, when the explosion plays and the flag clears.
 */
using System;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Food.Messages;
using GalsaNia.Quatatia.Modules.Items.Food.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Needs.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Needs.Scripts {
    /// <summary>
    /// Widget for displaying the food need.
    /// </summary>
    public class NeedsWidget : ViewModelBehavior, IDropHandler {

		public ProgressBar FoodProgress;

		public ParticleSystem RefillEffect;
		public ParticleSystem RefillExplosionEffect;
        public GameObject MovingRefillEffectContainer;

        /// <summary>
        /// Static and reassigned by every Init, so it holds the transform of the widget that was
        /// initialized last.
        /// </summary>
        public static Transform FOOD_WIDGET_TRANSFORM;

		private IFoodManager _foodManager;
		private IProductManager _productManager;
		private IPaymentManager _paymentManager;
        private Sprite _resourceBarRed;
        private Sprite _resourceBarBlue;
	    /// <summary>
	    /// Set by PlayRefillEffects; cleared in Init and in SetMovingRefillEffect once fill reaches
	    /// 0.95 with an explosion effect assigned.
	    /// </summary>
	    bool IsRefill = false;

		/// <summary>
		/// Resolves dependencies of this object.
		/// </summary>
		protected override void registerServices() {
			base.registerServices();

			_foodManager = _serviceLocator.GetService<IFoodManager>();
			_productManager = _serviceLocator.GetService<IProductManager>();
		    _paymentManager = _serviceLocator.GetService<IPaymentManager>();
		}

		/// <summary>
		/// Initializes and subscribes this UIWidget.
		/// </summary>
		protected override void Init() {
			base.Init();

			AddSubscribtionForCleanup(_bus.Subscribe<FoodChangedMessage>(OnFoodChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<RefillFoodMessage>(OnRefillFood));

			//initializing the food progress bar
			FoodProgress.MaxAmount = _foodManager.MaxFood;
			FoodProgress.CurrentAmount = _foodManager.CurrentFood;
			// The label is written only here, with the values at Init time; UpdateFood changes the
			// amounts but not this text.
			FoodProgress.ProgressLabel = string.Format("{0}/{1}", _foodManager.CurrentFood, _foodManager.MaxFood);
		    IsRefill = false;
		    _resourceBarBlue = Resources.Load<Sprite>("sprites/icons/UI/bar_full_blue");
            _resourceBarRed = Resources.Load<Sprite>("sprites/icons/UI/bar_full_red");


            FOOD_WIDGET_TRANSFORM = transform;

		    UpdateFood();
		}
        public void Update()
        {
            SetMovingRefillEffect();
        }
		/// <summary>
		/// Is called when a dragged object is dropped.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDrop(PointerEventData eventData) {
			// Only dragged products are handled. A product without a food template is ignored, a
			// non-fresh one shows an info popup, and fresh food converts only while current food
			// is below the maximum.
			if (DragDropManager.ItemBeingDragged != null && DragDropManager.ItemBeingDragged.DragSource is IUserProduct) {
				var product = (DragDropManager.ItemBeingDragged.DragSource as IUserProduct);

				if (product.ProductTemplate.HasExtensionData<IFoodTemplate>()) {
				    if(product.ProductTemplate.GetExtensionData<IFoodTemplate>().IsFreshFood)
				    {
				        if (_foodManager.CurrentFood < _foodManager.MaxFood)
				        {
				            var productAmount = _productManager.GetProductCount(product.ProductId);
				            // Units needed to fill the bar: with max 100, current 70 and food
				            // value 10, (100-70)/10 = 3. The smaller of this and the owned count
				            // is used, so owning 2 converts 2.
				            var amountNeeded = Mathf.CeilToInt((_foodManager.MaxFood - _foodManager.CurrentFood) / product.ProductTemplate.GetExtensionData<IFoodTemplate>().FoodValue);

				            //take as much products as we can, but not more than is needed
				            var amount = Mathf.Min(productAmount, amountNeeded);
				            // Skips the command when there is nothing to convert, for example when
				            // none of the product is owned.
				            if (amount > 0)
				            {
				                var cmd = new ConvertProductToFoodCommand(product, _foodManager, amount);
				                cmd.Execute();
				            }
				        }
				    }
				    else
				    {
                        var text = Loca.Get("spoiled_food_info_popup_content");
                        var title = Loca.Get("spoiled_food_info_popup_title");

                        _bus.Publish(new ShowTextMessage(this, text, title, string.Empty));
				    }
				}
			}
		}

		public void BuyFood()
		{
            var popup = new ShowTextMessage(this, Loca.Get("choose_food_action_popup_content"), Loca.Get("choose_food_action_popup_title"), "icon_food_needed", new NotificationButton[] {
                new NotificationButton(Loca.Get("button_buy_food"), OnBuyFood),
                new NotificationButton(Loca.Get("button_buy_max_food"), OnBuyMaxFood),
            });

            _bus.Publish(popup);
		}
        
        private void OnBuyFood(INotification notification)
        {
            // Buying food is offered only while the bar is not full; the payment request runs only
            // when the confirmation callback fires. A full bar shows the food-full popup instead.
            if(_foodManager.CurrentFood < _foodManager.MaxFood)
            {
                var request = new BuyFoodRequest(_foodManager, _paymentManager);
                request.ShowConfirmationPopup(Loca.Get("refill_food_popup_title"), Loca.Get("refill_food_popup_content"), _ => _paymentManager.ExecuteRequest(request));
            }
            else
            {
                _bus.Publish(new ShowTextMessage(this, Loca.Get("food_full_popup_content"), Loca.Get("food_full_popup_title"), string.Empty));
            }
        }

        private void OnBuyMaxFood(INotification notification)
        {
            var request = new IncreaseMaxFoodRequest(_foodManager, _paymentManager);
            // Unlike OnBuyFood, this has no fullness check; the content fills its "amount"
            // placeholder with the buy_foodbar_space_size constant.
            request.ShowConfirmationPopup(Loca.Get("buy_max_food_popup_title"), Loca.Get("buy_max_food_popup_content", "amount", Const.Get("buy_foodbar_space_size").ToString()), _ => _paymentManager.ExecuteRequest(request));
        }

		/// <summary>
		/// Is called when the need for food changes.
		/// </summary>
		/// <param name="msg">Food need changed message.</param>
		private void OnFoodChanged(FoodChangedMessage msg) {
			float oldFoodAmount = FoodProgress.CurrentAmount;

			UpdateFood();
		}

		private void OnRefillFood(RefillFoodMessage msg) {
			PlayRefillEffects();
		}

		/// <summary>
		/// Updates the need for food.
		/// </summary>
		private void UpdateFood() {

			if (FoodProgress != null) {
				FoodProgress.MaxAmount = this._foodManager.MaxFood;
				FoodProgress.CurrentAmount = this._foodManager.CurrentFood;
                    FoodProgress.Foreground.sprite = _resourceBarBlue;
			}
		}

        public void PlayRefillEffects() {
            if(RefillEffect != null)
                RefillEffect.Play();
            IsRefill = true;
        }

        public void SetMovingRefillEffect() {

            // Called every frame from Update. While a refill is active, the container's x scale
            // follows the bar's fill fraction, so a fill of 0.6 gives a scale of (0.6, 1, 1).
            if (IsRefill && MovingRefillEffectContainer != null) {
                MovingRefillEffectContainer.SetActive(true);
                MovingRefillEffectContainer.transform.localScale = new Vector3(FoodProgress.Foreground.fillAmount, 1, 1);
            }

            // Ends the refill at 0.95 fill. Without a RefillExplosionEffect, the flag stays set
            // and the container keeps tracking the bar.
            if (IsRefill && FoodProgress.Foreground.fillAmount >= 0.95 && RefillExplosionEffect!=null) {
                MovingRefillEffectContainer.SetActive(false);
                RefillExplosionEffect.Play();
                IsRefill = false;
            }
        }
	}
}

/*
 * Drives a production card for one production option (Production), compared against the currently
 * selected slot (SelectedSlot). Assigning Production or SelectedConversion calls Refresh. Refresh
 * sets the id, description, buttons, quantity, time, tools, lock overlays and event styling.
 * SetQuantity then rebuilds the result and ingredient lists through paged list providers, plus a
 * food requirement entry. OnAwake creates the providers, registerServices fetches the product,
 * equipment and food managers, and a one-second timer updates the countdown while the selected
 * slot runs this card's conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using UnityEngine;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Food;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionViewModel : ViewModelBehavior
    {
        #region child view models

        public PagedListConfig FromProductsList;
        /// <summary>
        /// Ingredient list provider; its rows are filled by the virtual UpdateProduct.
        /// </summary>
        private PagedListProvider<ProductUserCount, ProductQuantity> _fromProductsContentProvider;

        public PagedListConfig ToProductsList;
        private PagedListProvider<ProductUserCount, ProductQuantity> _toProductsContentProvider;

        public PagedListConfig ToolsList;
        private PagedListProvider<IEquipmentTemplate,ProductImage>_toolsContentProvider;

        /// <summary>
        /// Hidden by UpdateTools when the conversion needs no equipment.
        /// </summary>
        public Transform RequiredToolArea;

        public Image BackgroundImage;
        public Image BackgroundStripesImage;
        /// <summary>
        /// Refresh picks the event sprite when the conversion has a TimeChallengeId, and the
        /// standard sprite otherwise.
        /// </summary>
        public Sprite BackgroundStandardSprite;
        public Sprite BackgroundEventSprite;
        public Sprite BackgroundStripesSprite;

        #endregion

        public Text TimeLabel;
        public Text TitleLabel;
        public Text DescriptionLabel;
        public Text ResourcesLabel;
        public Text TimerLabel;

        /// <summary>
        /// The bright color is used on event cards and the dark one otherwise, for the description,
        /// resources and timer labels.
        /// </summary>
        public Color DescriptionColorBright;
        public Color DescriptionColorDark;
        public Color EventBackgroundColor;
        public Color EventBackgroundStripesColor;

        public Image LockedOverlay;
        public Text LockedInfo;
        public Image DisabledOverlay;

        public Button ButtonStart;
        public Button ButtonSelect;
        public Button ButtonAccelerate;
        public Button ButtonFinish;
        public Button ButtonIncrease;
        public Button ButtonDecrease;
        public Button ButtonCancel;

        /// <summary>
        /// Kept at 1 or more by SetQuantity.
        /// </summary>
        private int _quantity;
        /// <summary>
        /// The product's Translation value, set in Refresh and prefixed with the produced amount in
        /// SetQuantity.
        /// </summary>
        private string _titleText;
        private IProduction _production;
        /// <summary>
        /// Protected so the slot view model can look up product templates.
        /// </summary>
        protected IProductManager _productManager;
        private IEquipmentManager _equipmentManager;

        /// <summary>
        /// Holds the current conversion id, or null when there is no Production.
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Each provider is created only if it is missing, so running this again keeps the existing
        /// lists. Result rows use UpdateResultProduct and ingredient rows use UpdateProduct.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            if (_toProductsContentProvider == null)
            {
                _toProductsContentProvider = new PagedListProvider<ProductUserCount, ProductQuantity>(ToProductsList)
                {
                    UpdateDelegate = UpdateResultProduct,
                    ResetDelegate = ResetProduct
                };
            }

            if (_fromProductsContentProvider == null)
            {
                _fromProductsContentProvider = new PagedListProvider<ProductUserCount, ProductQuantity>(FromProductsList)
                {
                    UpdateDelegate = UpdateProduct,
                    ResetDelegate = ResetProduct
                };
            }

            if (_toolsContentProvider == null)
            {
                _toolsContentProvider = new PagedListProvider<IEquipmentTemplate, ProductImage>(ToolsList)
                {
                    UpdateDelegate = UpdateTool,
                    ResetDelegate = ResetTool
                };
            }

            _user = ServiceLocator.Instance.GetService<IUserManager>().User;
        }

        protected override void Init()
        {
            base.Init();

            StartTimer(1.0f);
        }

        /// <summary>
        /// Refresh, UpdateTime and UpdateButtons read this without a null check, so it must be set
        /// before Production is assigned.
        /// </summary>
        public IProductionSlot SelectedSlot
        {
            get;
            set;
        }

        public IProduction Production
        {
            get
            {
                return _production;
            }
            set
            {
                this._production = value;
                Refresh();
            }
        }

        /// <summary>
        /// Reads and writes the conversion on Production, so Production must already be set;
        /// setting it refreshes the card.
        /// </summary>
        public IProductConversion SelectedConversion
        {
            get
            {
                return _production.ProductConversion;
            }
            set
            {
                _production.ProductConversion = value;
                Refresh();
            }
        }

        /// <summary>
        /// Read-only; changed only through SetQuantity.
        /// </summary>
        public int Quantity
        {
            get
            {
                return _quantity;
            }
        }

        protected override void registerServices()
        {
            base.registerServices();

            _productManager = _serviceLocator.GetService<IProductManager>();
            _equipmentManager = _serviceLocator.GetService<IEquipmentManager>();
            _foodManager = _serviceLocator.GetService<IFoodManager>();
        }

        protected virtual void Refresh()
        {
            if (Production == null)
            {
                gameObject.SetActive(false);
                this.Id = null;
                return;
            }

            this.Id = (string)Production.ProductConversion.Id;
            gameObject.SetActive(true);

            // The description text is shown as stored on the template.
            var product = _productManager.GetTemplate(SelectedConversion.ProductId);
            _titleText = product.Translation;
            var productDescription = product.DescriptionTranslation;

            DescriptionLabel.text = productDescription;

            // The card can be used when the selected slot has no conversion yet or holds this
            // card's conversion.
            if (SelectedSlot.ProductConversion == null || SelectedSlot.ProductConversion == _production.ProductConversion)
            {
                if (ButtonIncrease != null)
                {
                    // The quantity buttons appear only while the slot is neither started nor
                    // planned.
                    ButtonIncrease.gameObject.SetActive(!SelectedSlot.Started && !SelectedSlot.Planned);
                }

                if (ButtonDecrease != null)
                {
                    ButtonDecrease.gameObject.SetActive(!SelectedSlot.Started && !SelectedSlot.Planned);
                }

                if (ButtonSelect != null)
                {
                    ButtonSelect.gameObject.SetActive(!SelectedSlot.Started && !SelectedSlot.Planned && Production.Unlocked);
                }

                if (ButtonStart != null)
                {
                    // Start needs a planned, not-yet-started slot with a conversion and enough
                    // stock of every source.
                    ButtonStart.gameObject.SetActive(!SelectedSlot.Started && SelectedSlot.Planned && SelectedSlot.ProductConversion != null && SelectedSlot.HasAllResources);
                }

                if (ButtonFinish != null)
                {
                    ButtonFinish.gameObject.SetActive(SelectedSlot.CompletionTime != null && SelectedSlot.CompletionTime.GetRemainingSeconds() <= 0);
                }

                // Do not allow acceleration when finished
                if (ButtonAccelerate != null)
                {
                    ButtonAccelerate.gameObject.SetActive(SelectedSlot.Started && ((SelectedSlot.CompletionTime == null) || (SelectedSlot.CompletionTime.GetRemainingSeconds() > 0)));
                }

                if (ButtonCancel != null)
                {
                    ButtonCancel.gameObject.SetActive(SelectedSlot.Started || SelectedSlot.Planned);
                }
                
                if(DisabledOverlay != null)
                {
                    DisabledOverlay.gameObject.SetActive(false);
                }

                // A running or planned slot shows its own quantity; otherwise the card resets to 1.
                if (SelectedSlot.Started || (SelectedSlot.Planned && SelectedSlot.ProductConversion == _production.ProductConversion))
                {
                    SetQuantity(SelectedSlot.Quantity);
                }
                else
                {
                    SetQuantity(1);
                }

                // For an idle slot, UpdateButtons then narrows increase and decrease by the
                // current quantity.
                if (!SelectedSlot.Started
                    && !SelectedSlot.Planned)
                {
                    UpdateButtons();
                }
            }
            else
            {
                // The slot holds a different conversion: action buttons are hidden, the disabled
                // overlay is shown and the quantity resets to 1. ButtonStart is left as it was.
                if (ButtonIncrease != null)
                {
                    ButtonIncrease.gameObject.SetActive(false);
                }

                if (ButtonDecrease != null)
                {
                    ButtonDecrease.gameObject.SetActive(false);
                }

                if (ButtonSelect != null)
                {
                    ButtonSelect.gameObject.SetActive(false);
                }

                if (ButtonFinish != null)
                {
                    ButtonFinish.gameObject.SetActive(false);
                }

                if (ButtonAccelerate != null)
                {
                    ButtonAccelerate.gameObject.SetActive(false);
                }

                if (ButtonCancel != null)
                {
                    ButtonCancel.gameObject.SetActive(false);
                }

                if (DisabledOverlay != null)
                {
                    DisabledOverlay.gameObject.SetActive(true);
                }

                SetQuantity(1);

                UpdateButtons();
            }

            UpdateTime();
            UpdateTools();

            if (LockedOverlay != null)
            {
                LockedOverlay.gameObject.SetActive(!this.Production.Unlocked);
            }

            if (LockedInfo != null)
            {
                LockedInfo.gameObject.SetActive(!this.Production.Unlocked);
                LockedInfo.text = this.Production.LockInfoText;
            }

            if (BackgroundImage != null)
            {
                // A non-empty TimeChallengeId marks an event card, which gets the event sprite and
                // tint, visible stripes and bright label colors.
                BackgroundImage.sprite = !String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId) ? BackgroundEventSprite : BackgroundStandardSprite;
                BackgroundImage.color = !String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId) ? EventBackgroundColor : Color.white;
            }

            if (BackgroundStripesImage != null)
            {
                BackgroundStripesImage.gameObject.SetActive(!String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId));
                BackgroundStripesImage.sprite = BackgroundStripesSprite;
                BackgroundStripesImage.color = EventBackgroundStripesColor;
            }

            DescriptionLabel.color = !String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId) ? DescriptionColorBright : DescriptionColorDark;
            ResourcesLabel.color = !String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId) ? DescriptionColorBright : DescriptionColorDark;
            TimerLabel.color = !String.IsNullOrEmpty(_production.ProductConversion.TimeChallengeId) ? DescriptionColorBright : DescriptionColorDark;
        }

        /// <summary>
        /// Values below 1 become 1. The title shows the quantity times the first result's quantity:
        /// 3 × 2 gives "6x " plus the title text. ProductResults must hold at least one entry, or
        /// First throws.
        /// </summary>
        protected virtual void SetQuantity(int amount)
        {
            if(amount < 1)
            {
                amount = 1;
            }
            _quantity = amount;

            int amountProduced = (this.Quantity * this.Production.ProductConversion.ProductResults.First().Quantity);
            TitleLabel.text = amountProduced + "x " + this._titleText;

            // The lists and the time label are rebuilt with the new quantity.
            UpdateProducts();
            UpdateTime();
        }

        /// <summary>
        /// Food requirement entry, created on first use by SetNeededFood.
        /// </summary>
        private NeededFoodRessource _neededFood;
        private IFoodManager _foodManager;

        private User.IUser _user;

        public GameObject NeededFoodPrefab;

        /// <summary>
        /// Creates the entry from NeededFoodPrefab once, under the ingredient list's layout group.
        /// It is kept as the first child and its amount is set to NeededFood times Quantity: 5 × 3
        /// = 15.
        /// </summary>
        private void SetNeededFood()
        {
            if(_neededFood == null)
            {
                var go = GameObject.Instantiate(NeededFoodPrefab);
                go.transform.SetParent(FromProductsList.LayoutGroup.transform, false);
                _neededFood = go.GetComponent<NeededFoodRessource>();
            }

            // Guards against a prefab without a NeededFoodRessource component.
            if(_neededFood != null)
            {
                _neededFood.gameObject.transform.SetSiblingIndex(0);
                _neededFood.neededFoodAmount = this.Production.ProductConversion.NeededFood * Quantity;
                _neededFood.Refresh();
            }
        }

        /// <summary>
        /// The result list gets one row with the batch quantity and the user's stock. The
        /// ingredient list gets one row per source with quantity times the source amount, for
        /// example 2 × 4 = 8.
        /// </summary>
        protected void UpdateProducts()
        {
            // Update the result product, it will be shown at the right side
            var viewData = new List<ProductUserCount>();

            if (SelectedConversion != null)
            {
                var product = _productManager.GetTemplate(SelectedConversion.ProductId);
                viewData.Add(new ProductUserCount()
                {
                    Product = product,
                    Count = _quantity,
                    UserCount = _productManager.GetProductCount(product.Id)
                });
            }
            
            _toProductsContentProvider.UpdateData(viewData, false);

            // Update the request list, it will appear if the product itself needs
            // other products to be created
            var productsData = new List<ProductUserCount>();

            if (SelectedConversion != null)
            {
                foreach (var source in SelectedConversion.ProductSources)
                {
                    productsData.Add(new ProductUserCount()
                    {
                        Product = source.Product,
                        Count = _quantity * source.Quantity,
                        UserCount = _productManager.GetProductCount(source.Product.Id)
                    });
                }
            }

            // Without a food need, every food entry under the ingredient list is destroyed
            // instead.
            if (this.Production.ProductConversion.NeededFood > 0)
            {
                SetNeededFood();
            }
            else
            {
                NeededFoodRessource[] needed = FromProductsList.GetComponentsInChildren<NeededFoodRessource>();
                foreach(var n in needed)
                {
                    Destroy(n.gameObject);
                }
            }

            _fromProductsContentProvider.UpdateData(productsData, false);
        }

        protected void UpdateTools()
        {
            // Count enumerates the tools; when there are none, the area is hidden and the tools
            // list keeps its previous data.
            var tools = _equipmentManager.GetEquipmentForActivityTypes(SelectedConversion.ActivityTypes);

            if (tools.Count() == 0)
            {
                if (RequiredToolArea != null)
                {
                    RequiredToolArea.gameObject.SetActive(false);
                }
            }
            else
            {
                if (RequiredToolArea != null)
                {
                    RequiredToolArea.gameObject.SetActive(true);
                }

                _toolsContentProvider.UpdateData(tools, false);
            }
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            // The countdown is updated only while the selected slot has a completion time and runs
            // this card's conversion.
            if (SelectedSlot != null && _production != null && SelectedSlot.CompletionTime != null && SelectedSlot.ProductConversion == _production.ProductConversion)
            {
                UpdateTime();

                ButtonFinish.gameObject.SetActive(SelectedSlot.CompletionTime.GetRemainingSeconds() <= 0);
            }
        }

        protected virtual void UpdateTime()
        {
            if (TimeLabel == null)
            {
                return;
            }

            // A running slot for this conversion shows the countdown or the finished label.
            // Otherwise, including a started slot without a completion time, the label shows
            // Quantity × Duration.
            if (SelectedSlot.Started && SelectedSlot.ProductConversion == _production.ProductConversion)
            {
                if (SelectedSlot.CompletionTime != null)
                {
                    if (SelectedSlot.CompletionTime.GetRemainingSeconds() <= 0)
                    {
                        TimeLabel.text = Loca.Get("finished_label");
                    }
                    else
                    {
                        TimeLabel.text = DateUtils.timeString(SelectedSlot.CompletionTime.GetRemainingSeconds());
                    }
                }
                else
                {
                    TimeLabel.text = DateUtils.timeString(Quantity * SelectedConversion.Duration);
                }
            }
            else
            {
                TimeLabel.text = DateUtils.timeString(Quantity * SelectedConversion.Duration);
            }
        }

        public void IncreaseAmount()
        {
            // For example, at 4 with MaxProduction 5 the amount becomes 5, and UpdateButtons then
            // hides increase.
            if (Quantity < SelectedSlot.MaxProduction)
            {
                SetQuantity(Quantity + 1);
            }

            UpdateButtons();
        }

        public void DecreaseAmount()
        {
            // The amount never drops below 1.
            if (Quantity > 1)
            {
                SetQuantity(Quantity - 1);
            }

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            ButtonIncrease.gameObject.SetActive(Quantity < SelectedSlot.MaxProduction);
            ButtonDecrease.gameObject.SetActive(Quantity > 1);

            // Select is enabled only while the total food need fits MaxFood. With 5 per unit,
            // Quantity 3 needs 15, which fails against a MaxFood of 12.
            if (_neededFood != null)
            {
                _neededFood.neededFoodAmount = this.Production.ProductConversion.NeededFood * Quantity;
                ButtonSelect.interactable = _neededFood.neededFoodAmount <= _foodManager.MaxFood;
            }
            else
            {
                ButtonSelect.interactable = true;
            }
        }


        protected virtual void UpdateProduct(ProductQuantity vm, ProductUserCount data)
        {

            // Highlighting and stock are shown unless the selected slot is running this card's
            // conversion.
            vm.HighlightValidCount = !SelectedSlot.Started || SelectedSlot.ProductConversion != _production.ProductConversion;
            vm.ShowUserCount = !SelectedSlot.Started || SelectedSlot.ProductConversion != _production.ProductConversion;
            vm.ProductCount = data;
        }

        protected void UpdateResultProduct(ProductQuantity vm, ProductUserCount data)
        {
            // Result rows never highlight counts or show stock.
            vm.HighlightValidCount = false;
            vm.ShowUserCount = false;
            vm.ProductCount = data;
        }

        protected void ResetProduct(ProductQuantity vm)
        {
            vm.ProductCount = null;
        }

        protected void UpdateTool(ProductImage vm, IEquipmentTemplate data)
        {
            vm.Product = data.ProductTemplate;
            vm.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unused tool rows are cleared and hidden.
        /// </summary>
        protected void ResetTool(ProductImage vm)
        {
            vm.Product = null;
            vm.gameObject.SetActive(false);
        }
    }
}

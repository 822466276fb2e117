/*
 * Drives the warehouse panel: an Animator bool holds whether it is open, ToggleWarehouse flips it,
 * and OnAnim then either fills the list and publishes an opened message or deactivates the object
 * and publishes a closed one. RefreshProducts rebuilds the paged product list from the product
 * manager's warehouse under the current category filter, and runs on filter changes and on
 * product, equipment, food spoilage and storage space messages. Clicking a listed product
 * consumes, uses or converts it, equipment dropped from employee or repair slots goes back through
 * commands, and throwing products away asks for an amount in a popup. Static members give
 * per-category drop positions through the last awakened instance.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products.Scripts
{
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Effects;
    using GalsaNia.Quatatia.Modules.Effects.Messages;
    using GalsaNia.Quatatia.Modules.Employees.Inventory;
    using GalsaNia.Quatatia.Modules.Items.Food;
    using GalsaNia.Quatatia.Modules.Items.Food.Commands;
    using GalsaNia.Quatatia.Modules.Items.Products.Commands;
    using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
    using GalsaNia.Quatatia.Modules.Items.Products.Messages;
    using GalsaNia.Quatatia.Modules.Items.Products.Notifications;
    using GalsaNia.Quatatia.Modules.Items.Potions;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Modules.Repair;
    using GalsaNia.Quatatia.Modules.Sound;
    using GalsaNia.Quatatia.Modules.Storage.Messages;
    using GalsaNia.Quatatia.Modules.ToolTips;
    using GalsaNia.Quatatia.Modules.Items.Equipment;
    using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
    using GalsaNia.Quatatia.Modules.Repair.Commands;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.ValueObjects.ExtensionData;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class WarehouseWidget : ViewModelBehavior
    {
        public ProgressBar ProgressBar;
        public ProgressBar SmallProgressBar;
        public GameObject Pager;
        public PagedListConfig PagedListConfig;
        public Transform ConsumeTarget;
        public Transform DropTarget;

        [Tooltip("Order matters here: (All, Material, Food, Tool, Clothing, Specials")]
        public Transform[] CategoryDropTargets;

        /// <summary>
        /// Copy of DropTarget set in Init, so the static GET_DROP_POSITION can return it while the
        /// panel is closed.
        /// </summary>
        public static Transform STATIC_DROP_TARGET;

        /// <summary>
        /// Maps categories to CategoryDropTargets entries; a category not in this map falls back to
        /// entry 0 in GET_DROP_POSITION.
        /// </summary>
        private Dictionary<ProductCategory, Transform> _dropTargets;

        public bool IsWarehouseOpened
        {
            get
            {
                return IsOpen;
            }
        }

        /// <summary>
        /// Reads as closed whenever the animator is inactive or disabled, as it is after OnAnim
        /// deactivates the object. Setting it also plays the open or close sound; OnCloseWarehouse
        /// checks IsOpen first, so closing an already closed panel plays nothing.
        /// </summary>
        private bool IsOpen
        {
            get
            {
                return _animator.isActiveAndEnabled ? _animator.GetBool("IsOpen") : false;
            }
            set
            {
                _animator.SetBool("IsOpen", value);
                _soundManager.PlaySound(value ? "menu_open" : "menu_close");
            }
        }

        public Animator SidebarAnimator;

        /// <summary>
        /// Assigned in OnAwake; GET_DROP_POSITION reads the open state and drop targets through it,
        /// so the static call needs an awakened widget.
        /// </summary>
        public static WarehouseWidget Instance;

        private bool SidebarOpen
        {
            get
            {
                return SidebarAnimator.isActiveAndEnabled ? SidebarAnimator.GetBool("IsOpen") : false;
            }
            set
            {
                SidebarAnimator.SetBool("IsOpen", value);
            }
        }

        /// <summary>
        /// Created once in OnAwake; the provider calls UpdateProduct to bind a view model to a
        /// product and ResetProduct to clear it.
        /// </summary>
        private PagedListProvider<IUserProduct, UserProductViewModel> _pageContentProvider;

        public override void OnAwake()
        {
            base.OnAwake();
            Instance = this;

            if (_pageContentProvider == null)
            {
                _pageContentProvider = new PagedListProvider<IUserProduct, UserProductViewModel>(PagedListConfig);
                _pageContentProvider.UpdateDelegate = UpdateProduct;
                _pageContentProvider.ResetDelegate = ResetProduct;
            }

            _animator = GetComponent<Animator>();

            _bus.Subscribe<ProductsChangedMessage>(OnProductsChanged);
        }

        protected override void Init()
        {
            base.Init();

            _bus.Subscribe<WarehouseOpenMessage>(OnWarehouseOpen);
            AddSubscribtionForCleanup(_bus.Subscribe<CloseWarehouseMessage>(OnCloseWarehouse));
            AddSubscribtionForCleanup(_bus.Subscribe<FoodSpoilageChangedMessage>(OnFoodSpoilageChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<EquipmentChangedMessage>(OnEquipmentChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<StorageSpaceChangedMessage>(OnStorageSpaceChanged));
            STATIC_DROP_TARGET = DropTarget;

            // Entry 0 is the All target and stays out of the map as the fallback. Convertible,
            // Potion and Gem share entry 5, the same three categories ToggleSpecials filters on,
            // so CategoryDropTargets needs at least six entries; each key is added once because
            // Dictionary.Add throws on a duplicate.
            _dropTargets = new Dictionary<ProductCategory, Transform>();

            // 0 = All
            _dropTargets.Add(ProductCategory.Material, CategoryDropTargets[1]);
            _dropTargets.Add(ProductCategory.Food, CategoryDropTargets[2]);
            _dropTargets.Add(ProductCategory.Tool, CategoryDropTargets[3]);
            _dropTargets.Add(ProductCategory.Clothing, CategoryDropTargets[4]);
            _dropTargets.Add(ProductCategory.Convertible, CategoryDropTargets[5]);
            _dropTargets.Add(ProductCategory.Potion, CategoryDropTargets[5]);
            _dropTargets.Add(ProductCategory.Gem, CategoryDropTargets[5]);
        }

        private void OnStorageSpaceChanged(StorageSpaceChangedMessage msg)
        {
            // Only a change in the Space value refreshes the list, and the current page is kept.
            if (msg.Old.Space != msg.New.Space)
            {
                RefreshProducts(true);
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _foodManager = _serviceLocator.GetService<IFoodManager>();
            _equipmentManager = _serviceLocator.GetService<IEquipmentManager>();
            _soundManager = _serviceLocator.GetService<ISoundManager>();
            _potionManager = _serviceLocator.GetService<IPotionManager>();
            _productConverterManager = _serviceLocator.GetService<IProductConverterManager>();
        }

        private Animator _animator;
        private IProductManager _productManager;
        private IFoodManager _foodManager;

        /// <summary>
        /// Each toggle handler acts only when its toggle is switched on; the switched-off call is
        /// ignored, so the newly selected toggle decides the filter. ToggleAll clears the filter by
        /// passing null.
        /// </summary>
        public void ToggleAll(bool isSet)
        {
            if (isSet)
            {
                SetFilter(null);
            }
        }

        public void ToggleMaterials(bool isSet)
        {
            if (isSet)
            {
                SetFilter(new List<ProductCategory> { ProductCategory.Material });
            }
        }

        public void ToggleFood(bool isSet)
        {
            if (isSet)
            {
                SetFilter(new List<ProductCategory> { ProductCategory.Food });
            }
        }

        public void ToggleTools(bool isSet)
        {
            if (isSet)
            {
                SetFilter(new List<ProductCategory> { ProductCategory.Tool });
            }
        }

        public void ToggleClothing(bool isSet)
        {
            if (isSet)
            {
                SetFilter(new List<ProductCategory> { ProductCategory.Clothing });
            }
        }

        public void ToggleSpecials(bool isSet)
        {
            if (isSet)
            {
                // A product carrying any one of these three categories shows under Specials.
                SetFilter(new List<ProductCategory> { ProductCategory.Convertible, ProductCategory.Potion, ProductCategory.Gem });
            }
        }

        /// <summary>
        /// Null means no filter; otherwise a product is listed when any of its categories is in
        /// this list.
        /// </summary>
        private List<ProductCategory> _filteredCategories;

        private void SetFilter(List<ProductCategory> category)
        {
            _filteredCategories = category;
            RefreshProducts();
        }

        private void ShowContent()
        {
            RefreshProducts();
        }

        /// <summary>
        /// Dispatches on the payload's runtime type; any other payload is ignored.
        /// </summary>
        public void OnDrop(object data)
        {
            // handle drop in employee window
            if (data is InventorySlotData)
            {
                OnDropEquipment(data as InventorySlotData);
            }
            else if (data is RepairSlotData)
            {
                OnDropRepairEquipment(data as RepairSlotData);
            }
        }

        /// <summary>
        /// Checks run in order: an empty slot is ignored, a working employee gets a popup, and
        /// missing warehouse room shows the no-space message. Only when all pass is the equipment
        /// removed through a command and the accept sound played.
        /// </summary>
        public void OnDropEquipment(InventorySlotData slotData)
        {
            if (slotData.Slot.Equipment == null) return;

            // equipment is used
            if (slotData.Employee.IsWorking)
            {
                _bus.Publish(new ShowTextMessage(
                    this,
                    Loca.Get("inventory_remove_working_popup_content"),
                    Loca.Get("inventory_remove_working_popup_title")
                ));
                return;
            }

            if (!_equipmentManager.CanMoveToWarehouse(slotData.Employee, slotData.Slot.Equipment))
            {
                _equipmentManager.ShowNoSpaceLeftMessage();
                return;
            }
            
            Remove(slotData);
        }

        public void OnDropRepairEquipment(RepairSlotData slotData)
        {
            if (slotData.EquipmentSlot.Equipment == null) return;

            // No employee is involved here, so null is passed to the space check; the command then
            // works on the equipment slot and repair slot.
            if (!_equipmentManager.CanMoveToWarehouse(null, slotData.EquipmentSlot.Equipment))
            {
                _equipmentManager.ShowNoSpaceLeftMessage();
                return;
            }

			var command = new RemoveEquipmentFromRepairSlotCommand(_equipmentManager,
				slotData.EquipmentSlot, slotData.RepairSlot);
            command.Execute();
        }

        private void Remove(InventorySlotData slotData)
        {
            var removeCommand = new RemoveFromSlotCommand(_equipmentManager, slotData.Slot, slotData.Employee);
            removeCommand.Execute();
            _soundManager.PlaySound("accept_order");
        }

        /// <summary>
        /// When open, lists warehouse products that count toward space and have Count above 0,
        /// narrowed by _filteredCategories, and updates the large bar; the small bar is updated
        /// even while closed. Message-driven refreshes pass keepPage true to the provider, while
        /// filter changes and opening pass false.
        /// </summary>
        private void RefreshProducts(bool keepPage = false)
        {
            if (IsOpen)
            {
                var products = _productManager.GetWarehouse().Products.Where(e => !e.ProductTemplate.Categories.Contains(ProductCategory.IgnoreWarehouseSpace)).ToList();
                products = products.Where(p => p.Count > 0).ToList();
                IEnumerable<IUserProduct> filteredProducts = Enumerable.Empty<IUserProduct>();
                if (_filteredCategories != null)
                {
                    filteredProducts = products.Where(p => p.ProductTemplate.Categories.Any(c => _filteredCategories.Contains(c)));
                }
                else
                {
                    filteredProducts = products;
                }

                _pageContentProvider.UpdateData(filteredProducts, keepPage);

                ProgressBar.MaxAmount = _productManager.GetWarehouse().MaxSpace;
                // The bar sums counts over all space-counting products regardless of the category
                // filter, so 4 of one product and 3 of another fill 7 of MaxSpace even when only
                // one of them is listed.
                ProgressBar.CurrentAmount = _productManager.GetWarehouse().Products
                    .Where(e => !e.ProductTemplate.Categories.Contains(ProductCategory.IgnoreWarehouseSpace))
                    .Sum(each => each.Count);
            }

            SmallProgressBar.MaxAmount = _productManager.GetWarehouse().MaxSpace;
            SmallProgressBar.CurrentAmount = _productManager.GetWarehouse().Products
                .Where(e => !e.ProductTemplate.Categories.Contains(ProductCategory.IgnoreWarehouseSpace))
                .Sum(each => each.Count);
        }

        private void UpdateProduct(UserProductViewModel vm, IUserProduct data)
        {
            vm.SetUnlockManager(_foodManager.GetUnlockManager());
            vm.UserProduct = data;
        }

        private void ResetProduct(UserProductViewModel vm)
        {
            vm.UserProduct = null;
        }

        private void OnWarehouseOpen(WarehouseOpenMessage msg)
        {
            OpenWarehouse();
        }

        private void OnCloseWarehouse(CloseWarehouseMessage msg)
        {
            if (IsOpen)
            {
                IsOpen = false;
            }
        }

        private void OnEquipmentChanged(EquipmentChangedMessage msg)
        {
            RefreshProducts(true);
        }

        private IEquipmentManager _equipmentManager;
        private ISoundManager _soundManager;
        private IPotionManager _potionManager;
        private IProductConverterManager _productConverterManager;

        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            RefreshProducts(true);
        }

        private void OnFoodSpoilageChanged(FoodSpoilageChangedMessage msg)
        {
            RefreshProducts(true);
        }

        public void ToggleSidebar()
        {
            SidebarOpen = !SidebarOpen;
        }

        /// <summary>
        /// PaintingBox is checked first and always returns a fixed map cell converted to a UI
        /// position, whether or not the panel is open. Otherwise a closed panel gives
        /// STATIC_DROP_TARGET and an open one gives the category's target or entry 0; for example,
        /// with the panel open Potion returns entry 5 and an unmapped category returns entry 0.
        /// </summary>
        public static Vector3 GET_DROP_POSITION(ProductCategory category)
        {
            if (category == ProductCategory.PaintingBox)
            {
                Vector2 point = CellExtensions.ToVector3(Cell.GetCell(75, 95, 0)).World2UIPosition("UI - Infos/Pins");

                // The Vector2 is widened to a Vector3 with z set to 0 on return.
                return point;
            }

            if (!Instance.IsWarehouseOpened)
            {
                return STATIC_DROP_TARGET.transform.position;
            }
            if (Instance._dropTargets.ContainsKey(category))
            {
                return Instance._dropTargets[category].transform.position;
            }
            return Instance.CategoryDropTargets[0].transform.position;
        }

        public void OpenWarehouse()
        {
            if (!IsOpen)
            {
                ToggleWarehouse();
            }
        }

        /// <summary>
        /// A closed panel is inactive after OnAnim and IsOpen reads false while its animator is
        /// inactive, so the object is activated first; IsOpen is then read again and flipped.
        /// </summary>
        public void ToggleWarehouse()
        {
            if (!IsOpen)
            {
                gameObject.SetActive(true);
            }
            IsOpen = !IsOpen;
        }

        public void BuyWarehouseSpace()
        {
            _productManager.BuyWarehouseSpace();
        }


        /// <summary>
        /// Runs with the open flag already set. When open it fills the list, which works because
        /// RefreshProducts now sees IsOpen as true, and publishes the opened message; when closed
        /// it deactivates the object, which ToggleWarehouse undoes on the next open.
        /// </summary>
        public void OnAnim()
        {
            if (IsOpen)
            {
                ShowContent();
                _bus.Publish(new WarehouseOpenedMessage(this));
            }
            else
            {
                gameObject.SetActive(false);
                _bus.Publish(new WarehouseClosedMessage(this));
            }
        }

        /// <summary>
        /// The first matching extension decides: food, then potion effects, then convertible; a
        /// product with none of these ignores the click.
        /// </summary>
        public void OnClickedProduct(GameObject source)
        {
            var productView = source.GetComponent<UserProductViewModel>();

            if (productView == null || productView.UserProduct == null) return;

            if (productView.UserProduct.ProductTemplate.HasExtensionData<IFoodTemplate>())
            {
                if (productView.UserProduct.ProductTemplate.GetExtensionData<IFoodTemplate>().IsFreshFood)
                {
                    // Clicks on fresh food do nothing while tooltips trigger on tap.
                    if (BaseToolTipTrigger.TRIGGER_ON_TAP)
                    {
                        return;
                    }
                    // Converts exactly one unit, and only while current food is below the maximum;
                    // at the maximum the click does nothing.
                    if (_foodManager.CurrentFood < _foodManager.MaxFood)
                    {
                        var effect = new MoveSpriteVisualEffect(productView.Sprite, productView.transform.position, ConsumeTarget.position, "DroppedResourceEffect");
                        var command = new ConvertProductToFoodCommand(productView.UserProduct, _foodManager, 1, new EffectMessage(this, effect));
                        command.Execute();
                    }
                }
                else
                {
                    var msg = Loca.Get("spoiled_food_info_popup_content");
                    var title = Loca.Get("spoiled_food_info_popup_title");
                    _bus.Publish(new ShowTextMessage(this, msg, title, string.Empty));
                }
            }
            else if (productView.UserProduct.ProductTemplate.HasExtensionData<IPotionEffects>())
            {
                // A potion with any Energy effect is used at once with the sprite flying to
                // ConsumeTarget; any other potion starts a PotionEffectInputMode instead.
                if (productView.UserProduct.ProductTemplate.GetExtensionData<IPotionEffects>().PotionEffects.Any(e => e.Type == PotionEffectType.Energy))
                {
                    var effect = new MoveSpriteVisualEffect(productView.Sprite, productView.transform.position, ConsumeTarget.position, "DroppedResourceEffect");
                    _potionManager.UsePotion(productView.UserProduct, effect);
                }
                else
                {
                    var inputManager = _serviceLocator.GetService<IInputManager>();
                    inputManager.StartInputMode(new PotionEffectInputMode(inputManager, _bus, productView.UserProduct));
                }
            }
            else if (productView.UserProduct.ProductTemplate.HasExtensionData<ConvertibleProductExtension>())
            {
                _productConverterManager.ConvertProduct(productView.UserProduct);
            }
       }
		
        /// <summary>
        /// A count of 0 or less does nothing. Rotten products are discarded in full without asking;
        /// other products open an amount selector preset to half the count rounded down, so 7 gives
        /// 3 of 7 and 1 gives 0 of 1.
        /// </summary>
        public void OnRemoveProduct(IUserProduct product)
        {
            if (product.Count > 0)
            {   
                if (product.ProductTemplate.Categories.Contains(ProductCategory.Rotten))
                {   
                    RemoveProductsCommand cmd = new RemoveProductsCommand(product.ProductTemplate, product.Count);
                    cmd.Execute();
                }
                else
                {
                    var notificationConfig = new NotificationConfig(typeof(SelectProductCountNotification), new NotificationButton[] { 
                        new NotificationButton(
                            Loca.Get("alert_button_ok"),
                            (n) => { _RemoveProduct(n as SelectProductCountNotification); }
                        ) }, new SelectProductCountNotificationData
                        {
                            Title = Loca.Get("warehouse_product_throw_away_title"),
                            Content = Loca.Get("warehouse_product_throw_away_content"),
                            Icon = "icon_trash",
                            ProductCount = new ProductUserCount
                            {
                                Product = product.ProductTemplate,
                                UserCount = product.Count / 2,
                                Count = product.Count
                            }
                        });
						
                    _bus.Publish(new ShowPopupMessage(this, notificationConfig));
                }      
            }
        }
				
        /// <summary>
        /// Runs from the popup's OK button; anything that is not a SelectProductCountNotification
        /// arrives as null from the as cast and removes nothing. The amount removed is the
        /// UserCount held by the notification's ProductQuantity.
        /// </summary>
        private void _RemoveProduct(SelectProductCountNotification notification)
        {
            if (notification != null)
            {
                RemoveProductsCommand cmd = new RemoveProductsCommand(notification.ProductQuantity.ProductCount.Product, notification.ProductQuantity.ProductCount.UserCount);
                cmd.Execute();
            }
        }
    }
}

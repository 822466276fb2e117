/*
 * Friend shop window. During Init it merges the shop manager's items with the FriendShop
 * construction plans into one list. The list is sorted by price and handed to a swipe list whose
 * tiles are ShopItemWrapperViewModel instances. Buy clicks go to the shop manager, which asks for
 * confirmation. Place clicks close the window and start plan placement input. After each purchase
 * the friend point counter is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopWindow : BaseWindow
    {
        public SwipeListConfig SwipeListConfig;

        public Text CurrentFriendPoints;

        private SwipeListContentProvider<ShopItemWrapperViewModel, ShopItemWrapper> _pageContentProvider;

        private IShopManager _shop;
        private IInputManager _inputManager;
        private IFactoryManager _factoryManager;
        private IConstructionManager _constructionManager;
        private IProductManager _products;
        private ILocalization _loca;

        private List<ShopItemWrapper> _items;

        public override void OnAwake()
        {
            base.OnAwake();
            // The provider is created once, here in OnAwake, so it already exists when Init fills
            // it. UpdateItem binds data to a tile and ResetItem clears it.
            if (_pageContentProvider == null)
                _pageContentProvider =
                    new SwipeListContentProvider<ShopItemWrapperViewModel, ShopItemWrapper>(SwipeListConfig)
                    {UpdateDelegate = UpdateItem, ResetDelegate = ResetItem};
        }

        protected override void registerServices()
        {
            base.registerServices();
            _shop = _serviceLocator.GetService<IShopManager>();
            _inputManager = _serviceLocator.GetService<IInputManager>();
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
            _constructionManager = _serviceLocator.GetService<IConstructionManager>();
            _products = _serviceLocator.GetService<IProductManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<ShopItemBoughtMessage>(OnItemBought));

            // The list is rebuilt on each Init. Shop items come first, then FriendShop plans, and
            // the sort below decides the final order.
            _items = new List<ShopItemWrapper>();

            foreach (var i in _shop.GetItems())
            {
                _items.Add(new ShopItemWrapper {Item = i});
            }

            foreach (var constructionPlan in _constructionManager.ConstructionPlans.Where(e => e.Category == ConstructionCategory.FriendShop))
            {
                _items.Add(new ShopItemWrapper() {ConstructionPlan = constructionPlan});
            }

            // Sort uses SortByPrice. List.Sort isn't stable, so entries with equal prices may
            // appear in any order.
            _items.Sort(SortByPrice);

            // Data is loaded into the provider before the provider is attached to the swipe list
            // config.
            _pageContentProvider.UpdateData(_items);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
            RefreshFriendPoints();
        }

        /// <summary>
        /// Compares the cost of two entries. A shop item uses its Price.Amount. A plan uses the
        /// Count of its "product_friend_point" resource, and First throws if the plan has no such
        /// resource. For example, an item priced 50 and a plan needing 30 friend points give
        /// 50.CompareTo(30) &gt; 0, so the plan sorts first.
        /// </summary>
        private int SortByPrice(ShopItemWrapper comp1, ShopItemWrapper comp2)
        {
            var i1 = comp1.Item != null
                ? (int) comp1.Item.Price.Amount
                : comp1.ConstructionPlan.Resources.First(e => e.ProductId == "product_friend_point").Count;
            var i2 = comp2.Item != null
                ? (int) comp2.Item.Price.Amount
                : comp2.ConstructionPlan.Resources.First(e => e.ProductId == "product_friend_point").Count;
            return ((int) i1).CompareTo(((int) i2));
        }

        private void RefreshFriendPoints()
        {
            // Shows the owned friend point count, formatted with StringUtils.FormatNumber, in the
            // localized "coin_count" placeholder.
            CurrentFriendPoints.text = _loca.GetString("friends_window_friend_coins", "coin_count",
                StringUtils.FormatNumber(_products.GetProductCount("product_friend_point")));
        }

        public void OnBuyItemClicked(GameObject go)
        {
            // The clicked object's Binder supplies the view model, which is expected to be a
            // ShopItemViewModel. BuyItem then shows a confirmation popup before any payment.
            var vm = go.GetComponent<Binder>().GetViewModel();
            var model = vm as ShopItemViewModel;
            _shop.BuyItem(model.Item);
        }

        public void OnPlaceItemClicked(GameObject go)
        {
            var vm = go.GetComponent<Binder>().GetViewModel();
            var model = vm as ShopConstructionViewModel;
            // The window is closed before the placement input mode starts. The mode is given the
            // plan and the factory manager.
            OnClosed();
            _inputManager.StartInputMode(new ConstructionPlanPlacementInputmode(model.Plan, _factoryManager, false, true));
        }

        private void UpdateItem(ShopItemWrapperViewModel vm, ShopItemWrapper data, int index)
        {
            vm.Data = data;
        }

        /// <summary>
        /// Clearing the data makes the tile show its empty state and hides both child view models.
        /// </summary>
        private void ResetItem(ShopItemWrapperViewModel vm, int index)
        {
            vm.Data = null;
        }

        /// <summary>
        /// Only the friend point label is updated here. Each ShopItemViewModel refreshes itself
        /// from the same message.
        /// </summary>
        private void OnItemBought(ShopItemBoughtMessage msg)
        {
            RefreshFriendPoints();
        }
    }
}

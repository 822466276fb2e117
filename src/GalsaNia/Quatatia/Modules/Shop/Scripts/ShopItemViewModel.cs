/*
 * Shows one shop item as a tile: icon, translated name and description, its single price, and a
 * buy button enabled when the balance covers one unit. Assigning Item runs Refresh, and a null
 * item hides the tile. Each ShopItemBoughtMessage triggers another Refresh, so the button follows
 * the balance after any purchase.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public class ShopItemViewModel : ShopBaseViewModel
    {
        private IShopItem _item;

        public IShopItem Item
        {
            get { return _item; }
            set
            {
                _item = value;
                Refresh();
            }
        }

        private IBalanceProvider _balanceManager;
        private IProductManager _productManager;

        protected override void registerServices()
        {
            base.registerServices();
            _balanceManager = _serviceLocator.GetService<IBalanceProvider>();
            _productManager = _serviceLocator.GetService<IProductManager>();
        }

        protected override void Init()
        {
            base.Init();
            // The subscription is registered for cleanup, so it ends with the view model's
            // lifetime. Until then every purchase re-evaluates affordability.
            AddSubscribtionForCleanup(_bus.Subscribe<ShopItemBoughtMessage>(OnItemBought));
        }

        protected override void Refresh()
        {
            // A null item hides the tile before any item field is read.
            if (Item == null)
            {
                gameObject.SetActive(false);
                return;
            }

            base.Refresh();

            gameObject.SetActive(true);

            Icon.sprite = IconUtils.GetIcon(Item.Id);

            Name.text = Item.Translation;
            Description.text = Item.DescriptionTranslation;

            var productRewards = new List<ProductCount>();

            // Only product-type rewards are collected. Each needs "product_id" and "amount"
            // entries in Params, and int.Parse throws if "amount" isn't an integer string.
            foreach (var vo in Item.Rewards.Where(e => e.Type == RewardType.Product))
            {
                productRewards.Add(new ProductCount()
                {
                    Product = _productManager.GetTemplate(vo.Params["product_id"]),
                    Count = int.Parse(vo.Params["amount"])
                });
            }

            var isWarehouseFull = !_productManager.HasWarehouseSpace(productRewards);

            // Affordability is checked for a quantity of 1. Any PaymentFailure other than None
            // disables the button.
            ButtonBuy.interactable = _balanceManager.HasSufficientBalance(_item.Price, 1) ==
                                     PaymentFailure.None;
        }

        protected override IEnumerable<IBasePrice> GetPrices()
        {
            // A shop item always has exactly one price, so the list holds just Item.Price.
            return new List<IBasePrice> {Item.Price};
        }

        private void OnItemBought(ShopItemBoughtMessage message)
        {
            Refresh();
        }
    }
}

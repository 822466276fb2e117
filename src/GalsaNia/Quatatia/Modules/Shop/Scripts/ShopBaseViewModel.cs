/*
 * Base for shop tile view models. A subclass supplies its prices through GetPrices and calls
 * Refresh. Refresh fills a list built from PriceListConfig, with one PriceDisplayConfig row per
 * price.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
    public abstract class ShopBaseViewModel : ViewModelBehavior
    {
        public Text Name;
        public Text Description;

        public Image Icon;

        public Button ButtonBuy;


        public ListConfig PriceListConfig;
        private ListProvider<IBasePrice, PriceDisplayConfig> _priceListProvider;

        protected abstract IEnumerable<IBasePrice> GetPrices();

        protected virtual void Refresh()
        {
            // The provider is created on the first Refresh, so PriceListConfig must be assigned
            // before then. Later calls reuse the same provider and only push the new price
            // sequence.
            if (_priceListProvider == null)
                _priceListProvider = new ListProvider<IBasePrice, PriceDisplayConfig>(PriceListConfig)
                {
                    UpdateDelegate = UpdatePrice
                };
            _priceListProvider.UpdateData(GetPrices());
        }

        /// <summary>
        /// Row binder for the provider: each row's view gets the price object it should display.
        /// </summary>
        private void UpdatePrice(PriceDisplayConfig vm, IBasePrice data)
        {
            vm.Price = data;
        }
    }
}

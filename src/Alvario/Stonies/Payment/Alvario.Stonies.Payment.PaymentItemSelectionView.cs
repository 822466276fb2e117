/*
 * Fills a swipe list with payment store entries. A SwipeListContentProvider is created lazily, in
 * OnAwake or on the first Refresh, whichever runs first. It is wired so that each slot's
 * PaymentStoreItemViewModel gets its PaymentItemViewData through SetData, and each reset slot is
 * deactivated. Refresh hands the new data to the provider and then gives that provider to
 * SwipeListConfig. PaymentItemViewData holds the display values for one entry.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;

namespace Alvario.Stonies.Payment
{
    public class PaymentItemSelectionView : ViewModelBehavior
    {
        public SwipeListConfig SwipeListConfig;

        private SwipeListContentProvider<PaymentStoreItemViewModel, PaymentItemViewData> _pageContentProvider;

        public override void OnAwake()
        {
            base.OnAwake();

            if (this._pageContentProvider == null)
            {
                this._pageContentProvider = new SwipeListContentProvider<PaymentStoreItemViewModel, PaymentItemViewData>(this.SwipeListConfig)
                {
                    UpdateDelegate = this.UpdateView,
                    ResetDelegate = this.ResetView
                };
            }
        }

        private void ResetView(PaymentStoreItemViewModel comp, int index)
        {
            comp.gameObject.SetActive(false);
        }

        private void UpdateView(PaymentStoreItemViewModel comp, PaymentItemViewData data, int index)
        {
            comp.SetData(data);
        }

        public void Refresh(ICollection<PaymentItemViewData> paymentItemViewDatas)
        {
            // Repeats the OnAwake setup so that Refresh also works if it is called before OnAwake
            // has run.
            if (this._pageContentProvider == null)
            {
                this._pageContentProvider = new SwipeListContentProvider<PaymentStoreItemViewModel, PaymentItemViewData>(this.SwipeListConfig)
                {
                    UpdateDelegate = this.UpdateView,
                    ResetDelegate = this.ResetView
                };
            }

            this._pageContentProvider.UpdateData(paymentItemViewDatas);
            // The data goes into the provider first, so the config receives a provider that
            // already holds the new items.
            this.SwipeListConfig.UpdateDataProvider(this._pageContentProvider);
        }
    }

    public class PaymentItemViewData
    {
        public string ImageName;
        public string Identifier;
        public string LocalizedPrice;
        public ICollection<BonusItemData> BonusItems;
        public string LocalizedDescription;
        public string LocalizedName;

        /// <summary>
        /// Nullable, so an entry can carry no remaining time at all.
        /// </summary>
        public float? RemainingTime;

        public int PaymentItemThreshold;

        public int Coins;
        public int CoinsWithoutDiscount;
        public int Discount;
    }
}

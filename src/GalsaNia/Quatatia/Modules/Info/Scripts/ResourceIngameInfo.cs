/*
 * Init fetches the product and payment managers from the service locator, and the two protected
 * fields then hold them for subclasses. A subclass overrides Refresh and passes its job's needs to
 * SetDataWithFood or SetData. SetData creates one ListProvider the first time it is called and
 * reuses it for every later list; the provider hands each view with its data to UpdateProduct.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Info.Scripts
{
    // An ingame info of a job that needs products and food (construction, production, research,
    // ...): the products are listed under ProductParent, the food in FoodLabel; the subclass decides
    // in Refresh which of the start, buy and finish buttons show.
    public class ResourceIngameInfo : IngameInfoWithTimer
    {
        public Button StartButton;
        public Button BuyButton;
        public Button FinishButton;
        public Image Icon;
        public GameObject TimeArea;
        public ListConfig ProductParent;
        public Text FoodLabel;

        protected IProductManager _productManager;
        protected IPaymentManager _paymentManager;

        private ListProvider<ProductUserCount, ProductQuantity> _productsProvider;

        public override void Init()
        {
            base.Init();
            _productManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IProductManager>();
            _paymentManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IPaymentManager>();
        }

        /// <summary>
        /// The base does nothing and ignores forceRefresh; a subclass overrides it to show or hide
        /// the buttons and refill the lists.
        /// </summary>
        protected virtual void Refresh(bool forceRefresh = false)
        {
        }

        protected void SetDataWithFood(IEnumerable<ProductUserCount> products, int neededFood)
        {
            SetData(products);

            // FoodLabel may be left unassigned. Any amount of zero or less hides it, so 0 hides
            // the label and 5 shows "5". The text is written even while the label is hidden.
            if (FoodLabel != null)
            {
                FoodLabel.gameObject.SetActive(neededFood > 0);
                FoodLabel.text = neededFood.ToString();
            }
        }

        protected void SetData(IEnumerable<ProductUserCount> products)
        {
            // If the parent, its layout group or its prefab is missing, the list is left untouched
            // and no error is raised.
            if (ProductParent != null && ProductParent.LayoutGroup != null && ProductParent.Prefab != null)
            {
                // The provider is created only once and bound to ProductParent at that moment;
                // later calls only hand it new data.
                if (_productsProvider == null)
                {
                    _productsProvider = new ListProvider<ProductUserCount, ProductQuantity>(ProductParent)
                    {
                        UpdateDelegate = UpdateProduct
                    };
                }
                _productsProvider.UpdateData(products);
            }
        }

        private void UpdateProduct(ProductQuantity view, ProductUserCount data)
        {
            // A null view is skipped, so that data item gets no view update.
            if (view != null)
            {
                view.ProductCount = data;
            }
        }
    }
}

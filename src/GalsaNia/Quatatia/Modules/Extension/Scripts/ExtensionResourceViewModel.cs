/*
 * Shows one product cost entry as an icon with an "owned/needed" label on a coloured background.
 * Assigning Resource triggers Refresh. A null resource hides the object, and any other value shows
 * it. The product template and the owned count both come from the product manager, which is
 * resolved on first use.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Service;
using GalsaNia.Core.DataBinding;

namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{
    public class ExtensionResourceViewModel : ProductImage, IViewModel
    {
        public Text TextLabel;
        public Image Background;

        private VOProductCostEntry _resource;
        private IProductManager _productManager;

        public VOProductCostEntry Resource
        {
            get { return _resource; }
            set
            {
                _resource = value;
                Refresh();
            }
        }

        /// <summary>
        /// Resolved lazily from the service locator on first access and then cached, so Refresh
        /// works without any separate init call.
        /// </summary>
        private IProductManager ProductManager
        {
            get 
            {
                if (_productManager == null)
                {
                    _productManager = ServiceLocator.Instance.GetService<IProductManager>();
                }
                return _productManager; 
            }
        }

        public void Refresh()
        {
            if (_resource == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);
            Product = ProductManager.GetTemplate(_resource.ProductId);
            var userCount = ProductManager.GetProductCount(_resource.ProductId);

            // Red means short and green means enough. Owning 3 of 5 gives red "3/5", and owning
            // exactly 5 gives green "5/5".
            if (userCount < _resource.Quantity)
            {
                Background.color = Color.red;
            }
            else
            {
                Background.color = Color.green;
            }

            TextLabel.text = userCount + "/" + _resource.Quantity;
        }
    }
}

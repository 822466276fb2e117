/*
 * Shows a field's seed picker: it lists every product template carrying seed data as paged seed
 * entries, and tells the player how many seeds the field needs while it is empty. Init builds the
 * paged list once, resolves the product and evo-level services and subscribes to two bus messages.
 * Product changes rebuild the list. A seed being added to the field closes the menu. The list
 * provider calls UpdateProduct to fill a recycled SeedViewModel and ResetProduct to hide it.
 */
using System;
using System.Linq;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agriculture.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Agriculture.Scripts
{
    public class FieldContextMenu : ContextMenuBase
    {
        public Text InfoText;
        public PagedListConfig PagedListConfig;

        PagedListProvider<ISeedInfo, SeedViewModel> _pageContentProvider;
        IProductManager _productManager;
        IEvoLevelProvider _evoLevelProvider;

        public override void Init()
        {
            base.Init();

            // Built only on the first Init, so a menu that is opened again keeps its provider and
            // delegates rather than getting a second one.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new PagedListProvider<ISeedInfo, SeedViewModel>(PagedListConfig)
                {
                    UpdateDelegate = UpdateProduct,
                    ResetDelegate = ResetProduct
                };
            }

            var serviceLocator = ServiceLocator.Instance;


            _productManager = serviceLocator.GetService<IProductManager>();
            _evoLevelProvider = serviceLocator.GetService<IEvoLevelProvider>();

            // Both subscriptions are registered with the base class for cleanup, so the handlers
            // stop when the menu is torn down.
            AddSubscribtionForCleanup(serviceLocator.GetService<IMessageBus>()
                .Subscribe<ProductsChangedMessage>(OnProductsChanged));


            AddSubscribtionForCleanup(serviceLocator.GetService<IMessageBus>()
                .Subscribe<SeedAddedToFieldMessage>(OnSeedAdded));

            var field = Entity.GetModule<FieldDataProvider>();
            // An empty field shows its needed seed amount, for example "3x". An occupied field
            // shows no text.
            if (field.CurrentProduct == null)
            {
                InfoText.text = field.Template.NeededSeedAmount + "x";
            }
            else
            {
                InfoText.text = string.Empty;
            }


            RefreshProducts();
        }


        void OnProductsChanged(ProductsChangedMessage message)
        {
            RefreshProducts();
        }


        void OnSeedAdded(SeedAddedToFieldMessage message)
        {
            Close();
        }


        void RefreshProducts()
        {
            var products = _productManager.GetTemplates()
                .Where(p => p.HasExtensionData<ISeedInfo>())
                .Select(p => p.GetExtensionData<ISeedInfo>());

            // Only templates whose seed extension data is present are passed on, so entries that
            // are not seeds never reach a view model.
            _pageContentProvider.UpdateData(products, false);
        }


        void UpdateProduct(SeedViewModel vm, ISeedInfo data)
        {
            vm.ProductManager = _productManager;
            // The services are set before SeedInfo because the SeedInfo setter refreshes the view
            // at once, and that refresh reads both services.
            vm.EvoLevelProvider = _evoLevelProvider;
            vm.SeedInfo = data;
        }


        void ResetProduct(SeedViewModel vm)
        {
            vm.SeedInfo = null;
        }
    }
}

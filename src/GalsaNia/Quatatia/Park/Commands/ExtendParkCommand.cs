/*
 * Extends the park as an instant batch. Execution removes the products spent on the extension and
 * plays the extension animation locally, and the transfer data sends the extension id and those
 * products. The response data is parsed into an ExtendParkResponse and handed to the own
 * instance's park manager.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.WebServices.DataTransfer;

using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park.Commands
{
    public class ExtendParkCommand : AbstractCommand
    {
        ExtensionBuildingDataProvider _extensionProvider;
        List<ProductChanged> _changedProducts;

        public ExtendParkCommand(ExtensionBuildingDataProvider extensionProvider, List<ProductChanged> changedProducts)
            : base()
        { 
            _extensionProvider = extensionProvider;
            _changedProducts = changedProducts;

            _batchType = BatchType.Instant;
        }

        public override string CommandName 
        {
            get { return "extendPark"; }
        }

        protected override void ExecuteCommand()
        {
            // This is the same list that AddTransferData sends as "used_products", so local and
            // sent product changes match.
            _productManager.RemoveProducts(_changedProducts);

            _extensionProvider.PlayExtensionAnimation();
        }

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("extension_id", _extensionProvider.Extension.id.Value);
			data.Add("used_products", _changedProducts);
		}

		public override void ActionDone(ExecutionBatchResult result)
        {
            ExtendParkResponse parkResponse = new ExtendParkResponse();
            // The result JSON is written back to unindented text and its fields are copied onto a
            // fresh response object before it is passed on.
            Converter.PopulateObject(parkResponse, result.data.ToString(Formatting.None));

            ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.ExtendPark(parkResponse);
        }
    }
}

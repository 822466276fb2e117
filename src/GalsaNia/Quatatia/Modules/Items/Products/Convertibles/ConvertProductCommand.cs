/*
 * A command that converts as many whole batches as the user's stock allows, using the product
 * template's convertible extension. It removes the input and adds the result through the product
 * manager.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
	public class ConvertProductCommand : AbstractCommand
	{
		IUserProduct _product;
		int _input = 0;

		public ConvertProductCommand(IUserProduct product)
		{
			_product = product;
		}

		protected override void ExecuteCommand()
		{
			var convertInfo = _product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
			var result = _productManager.GetTemplate(convertInfo.Result);

			// Integer division already floors for non-negative counts. Example: a count of 7 with
			// RequiredAmount 3 gives 2 batches, an input of 6 and a result of 2 × ResultAmount. A
			// RequiredAmount of 0 throws DivideByZeroException.
			int convertMulti = Mathf.FloorToInt( _product.Count / convertInfo.RequiredAmount);
			// The input is kept in a field so that AddTransferData reports the amount actually
			// consumed. It stays 0 until the command executes.
			_input = convertMulti * convertInfo.RequiredAmount;
			int resultAmount = convertMulti * convertInfo.ResultAmount;

			_productManager.RemoveProduct(_product.ProductTemplate, _input);
			_productManager.AddProduct(result, resultAmount);
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("product_id", _product.ProductId);
			data.Add ("input", _input);
		}

		public override string CommandName {
			get {
				return "convertProduct";
			}
		}
	}
}

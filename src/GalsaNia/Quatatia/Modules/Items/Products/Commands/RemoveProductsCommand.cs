/*
 * A command that removes an amount of one product through the product manager and plays the
 * "trashcan" sound.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Commands
{
	public class RemoveProductsCommand : AbstractCommand
	{
		private IProductTemplate _product;
		private int _amount;

		public RemoveProductsCommand(IProductTemplate product, int amount)
		{
			_product = product;
			_amount = amount;
		}

		public override string CommandName {
			get {
				return "removeProductsFromWarehouse";
			}
		}

		protected override void ExecuteCommand ()
		{
			_productManager.RemoveProduct (_product, _amount);
			ServiceLocator.Instance.GetService<ISoundManager> ().PlaySound ("trashcan");
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			// The transfer data holds the raw product id value and the amount exactly as they were
			// passed to the constructor.
			data.Add ("product_id", _product.Id.Value);
			data.Add ("amount", _amount);
		}
	}
}

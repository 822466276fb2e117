/*
 * A payment request that charges premium currency for a set of missing product counts and then
 * supplies those products. The price is fixed at construction by CalcPrice. ExecuteCommand copies
 * the id and count of each product into a list, and AddTransferData sends that list together with
 * any caller metadata. When the command is added, OnCommandAdded puts the products into the
 * product manager, calls the optional callback, runs each follow-up command, and increments a
 * collected statistic for each product.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Statistics;
using System.Linq;

using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Products.Commands
{
	public class BuyMissingProductsCommand : BasePaymentRequest<BuyMissingProductsCommand>
	{
		class AddedProduct{
			public string product_id;
			public int amount;
		}
		protected IEnumerable<ICommand> _followUpCommands;
		protected IEnumerable<ProductCount> _missingProducts;
		private List<AddedProduct> _addedProducts;
		private Dictionary<string, object> _metaData; 

		Action _onAdded;

		/// <summary>
		/// Chains to the main constructor with null metadata and then stores the metadata and the
		/// callback. This is the only overload that sets _onAdded.
		/// </summary>
		public BuyMissingProductsCommand(IEnumerable<ProductCount> missingProducts, IEnumerable<ICommand> executeAfter, Action onAdded, Dictionary<string,object> metaData = null) : this(missingProducts, executeAfter, (Dictionary<string, object>)null)
		{
			_metaData = metaData;
			_onAdded = onAdded;
		}

		/// <summary>
		/// Wraps the single command in a one-element array. A null command therefore becomes an
		/// array holding null, which passes the main constructor's null check.
		/// </summary>
		public BuyMissingProductsCommand (IEnumerable<ProductCount> missingProducts, ICommand executeAfter, Dictionary<string,object> metaData = null)
			: this(missingProducts, new [] {executeAfter}, (Dictionary<string, object>)null)
		{
			_metaData = metaData;
		}

		public BuyMissingProductsCommand (IEnumerable<ProductCount> missingProducts, IEnumerable<ICommand> executeAfter, Dictionary<string,object> metaData = null)
			: base(CalcPrice(missingProducts), 1)
		{
			if (executeAfter == null) {
				throw new ArgumentNullException ("No commands provided to execute after buying missing products!");
			}

			_missingProducts = missingProducts;
			_followUpCommands = executeAfter;
			_metaData = metaData;
		}

		public static IPrice CalcPrice (IEnumerable<ProductCount> missingProducts)
		{
			// Throws when any entry's product price is 0, even when that entry's count is 0.
			// Negative counts add nothing to the sum. Example: one product at 1.5 with count 3
			// gives 4.5, which is rounded up to 5 premium.
			float price = missingProducts.Sum (p => {
				if (p.Product.Price == 0f) {
					throw new Exception("Price for product "+p.Product.Id+" is 0!");
				}
				return p.Product.Price * Math.Max(0, p.Count);
			});
			return new VOPrice { Currency = Currency.Premium, Amount = (uint)Math.Ceiling (price) };
		}

		protected override void ExecuteCommand ()
		{
			base.ExecuteCommand ();
			List<AddedProduct> addedProducts = new List<AddedProduct> ();
			foreach (ProductCount prod in _missingProducts) {
				addedProducts.Add (new AddedProduct{ product_id = prod.Product.Id, amount = prod.Count });
			}
			_addedProducts = addedProducts;
		}

		protected override void OnCommandAdded ()
		{
			base.OnCommandAdded ();

			//add products
			foreach (ProductCount prod in _missingProducts) {
				_productManager.AddProduct (prod.Product, prod.Count);
			}

			if (_onAdded != null) {
				_onAdded.Invoke ();
			}

			//execute follow up commands
			foreach (ICommand cmd in _followUpCommands) {
				cmd.Execute ();
			} 

			foreach (ProductCount prod in _missingProducts) {
				// The statistic key is the product id with "_collected" appended, and it is raised
				// by the count that was added.
				ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(prod.Product.Id+"_collected", prod.Count);
			}
		}

		protected override void ValidateExecution ()
		{
			base.ValidateExecution ();
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);
			// Dictionary.Add throws if a metadata key matches a key that is already present,
			// "added_products" included.
			data.Add ("added_products", _addedProducts);
			if(_metaData != null){
				foreach(KeyValuePair<string,object> kvp in _metaData){
					data.Add(kvp.Key, kvp.Value);
				}
			}
		}

		public override string CommandName {
			get {
				return "buyMissingProducts";
			}
		}
	}

}

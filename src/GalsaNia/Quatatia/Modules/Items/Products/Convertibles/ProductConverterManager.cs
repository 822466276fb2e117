/*
 * Registers itself with the product manager as a template extender at construction. It then builds
 * a ConvertibleProductExtension from any template data that has "convertible_info". ConvertProduct
 * publishes either a confirmation popup that shows the computed input and output, or an error
 * popup when stock is too low. Confirming the popup creates and executes a ConvertProductCommand,
 * which recomputes the amounts from the product's count at that moment.
 */
using System;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json.Linq;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
	public class ProductConverterManager : IProductConverterManager, IProductTemplateExtender
	{
		IProductManager _productManager;
		IMessageBus _messageBus;

		public ProductConverterManager (IProductManager productManager, IMessageBus messageBus)
		{
			_productManager = productManager;
			_messageBus = messageBus;

			// Registration happens inside the constructor, so the product manager can reach this
			// extender as soon as the object exists.
			_productManager.RegisterProductInfoHandler (this);
		}

		public void ConvertProduct(IUserProduct product)
		{
			var info = product.ProductTemplate.GetExtensionData<ConvertibleProductExtension>();
			var result = _productManager.GetTemplate(info.Result);
			// A count exactly equal to RequiredAmount passes this check. A RequiredAmount of 0
			// also passes and then throws DivideByZeroException on the next line.
			if (product.Count >= info.RequiredAmount) {

				// Example: a count of 10 with RequiredAmount 4 and ResultAmount 1 gives 2 batches,
				// an input of 8 and an output of 2.
				int convertMulti = Mathf.FloorToInt (product.Count / info.RequiredAmount);
				int input = convertMulti * info.RequiredAmount;
				int resultAmount = convertMulti * info.ResultAmount;
					
				string title = Loca.Get ("convert_product_popup_title", "product", product.ProductTemplate.Translation);
				string content = Loca.Get ("convert_product_popup_content", 
					"source", product.ProductTemplate.Translation, 
					"result", result.Translation, 
					"input", input.ToString(),
					"output", resultAmount.ToString());

				ConvertProductNotificationData data = new ConvertProductNotificationData {
					Title = title,
					Content = content,
					ProductToConvert = product,
					Icon = "kristall_verbindung"
				};
				
				NotificationConfig config = new NotificationConfig (typeof(StandardNotification),
					new [] {
					new NotificationButton (Loca.Get ("alert_button_ok"), OnConvertConfirmed)
				}, data);
				
				_messageBus.Publish( new ShowPopupMessage (this, config));
			} else {
				string title = Loca.Get("convert_product_failed_popup_title");
				string content = Loca.Get("convert_product_failed_popup_content", 
					"source", product.ProductTemplate.Translation, 
					"result", result.Translation, 
					"input", info.RequiredAmount.ToString(),
					"output", info.ResultAmount.ToString(),
					"current", product.Count.ToString());

				_messageBus.Publish( (ShowPopupMessage)new ShowTextMessage(this, content, title, "error"));
			}
		}

		void OnConvertConfirmed(INotification notification){
			// The cast relies on the popup having been built in ConvertProduct with
			// ConvertProductNotificationData.
			ConvertProductNotificationData data = (ConvertProductNotificationData)notification.GetData();
			ConvertProductCommand cmd = new ConvertProductCommand (data.ProductToConvert);
			cmd.Execute ();
		}

		public IProductTemplateExtension GetExtensionData (IProductTemplate template, JToken data)
		{
			// Returns null when the key is absent. A present block missing a nested key fails on
			// ToString, and non-numeric amounts make Int32.Parse throw.
			if(data["convertible_info"] != null){
				ConvertibleProductExtension ext = new ConvertibleProductExtension{
					ProductTemplate = template,
					RequiredAmount = Int32.Parse(data["convertible_info"]["required_amount"].ToString()),
					Result = data["convertible_info"]["result"].ToString(),
					ResultAmount = Int32.Parse(data["convertible_info"]["result_amount"].ToString())
				};
				return ext;
			}
			return null;
		}

		/// <summary>
		/// User products get no extension, so this always returns null.
		/// </summary>
		public IUserProductExtension GetExtensionData (IUserProduct product, JToken data)
		{
			//not needed now
			return null;
		}

		public void ProductAmountChanged (VOUserProduct product, int oldCount, int newCount)
		{
		}
	}
}

/*
 * Keeps the player's warehouse (product counts and maximum space) and the product templates, and
 * routes every count change through one path. Templates come from the products web call and the
 * warehouse from the user data message; these arrive independently, so SetTemplatesInWarehouse
 * links them only once both are present, whichever comes first. Public add and remove methods go
 * through UpdateProduct and SetProduct, which clamp, notify registered extenders and publish a
 * per-product message; a ProductsChangedMessage follows each batch. The class also validates and
 * pays Product and Balance prices by spending products, and registers task and reward handlers in
 * its constructor.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Assets.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Service;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Storage.Messages;
using Alvario.Stonies.Payment;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Items.Products.Tasks;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Mongo;
namespace GalsaNia.Quatatia.Modules.Items.Products
{

	public class ProductManager : InitializableService, IProductManager, IPriceValidator
	{
		/// <summary>
		/// Extenders that attach extension data to templates and warehouse products and are told of
		/// every count change; the same instance is never added twice.
		/// </summary>
		private readonly List<IProductTemplateExtender> _handler;
		private readonly ProductService _service;

		/// <summary>
		/// Null until the products call completes and again after DeInitializeSelf; the template
		/// lookups iterate it, so they need it loaded.
		/// </summary>
		private List<VOProductTemplate> _templates;
		/// <summary>
		/// Replaced on every UserDataReceivedMessage; the count, space and payment methods read it
		/// and so need user data first.
		/// </summary>
		private WarehouseData _warehouseData;
		private IBalanceProvider _balanceProvider;
		private IPaymentManager _paymentManager;

		/// <summary>
		/// Kept for GetProductsResponse; its Products list is set to null once the templates have
		/// been taken from it.
		/// </summary>
		private GetProductsResponse _getProductsResponse;

		/// <summary>
		/// Product id that serves as premium currency: Balance-type prices are turned into a
		/// product price of this id, and Premium rewards add to it.
		/// </summary>
		public static string PRODUCT_CURRENCY_PREMIUM = "product_currency_premium";
		public static string PRODUCT_PREMIUM_SHARD = "product_premium_shard";

		public ProductManager(ProductService service, IMessageBus messageBus, ITaskFactory taskFactory, IStatistics statistic, IRewardManager rewards, IBalanceProvider balanceProvider, IPaymentManager paymentManager): base(messageBus)
		{
			_service = service;
			_handler = new List<IProductTemplateExtender>();
			_balanceProvider=balanceProvider;
			_paymentManager=paymentManager;

			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);

			// Progress is read from the statistic "<product_id>_collected", the same key the
			// reward handlers below increment; for product_id "wood" the task counts
			// "wood_collected". float.Parse throws on a malformed amount, and a missing key throws
			// KeyNotFoundException.
			taskFactory.AddTaskCreationHandler("collectProduct", delegate(Dictionary<string,string> taskParams, float startCount, bool active)
			{
				var statId = taskParams["product_id"]+"_collected";
				var task = new CountingTask(float.Parse(taskParams["amount"]), startCount, active, new StatisticTaskProgress(statistic, statId, true));
				task.AddTrigger(new StatisticChangedTrigger(_bus, statId));
				task.IconProvider = new ProductTaskIconProvider(taskParams["product_id"]);
				task.Action=CreateTaskAction;
				return task;
			});

			// Unlike collectProduct, progress comes from HaveProductProgress over this manager, so
			// it follows the current warehouse count rather than a running total.
			taskFactory.AddTaskCreationHandler("haveProduct", delegate(Dictionary<string,string> taskParams, float startCount, bool active)
			{
				var task = new CountingTask(float.Parse(taskParams["amount"]), startCount, active, new HaveProductProgress(this, taskParams["product_id"]));
				task.AddTrigger(new HaveProductTaskTrigger(_bus));
				task.IconProvider = new ProductTaskIconProvider(taskParams["product_id"]);
				task.Action=CreateTaskAction;
				return task;
			});
			// Each reward handler adds the products and raises the matching "_collected"
			// statistic, which moves collectProduct tasks forward.
			rewards.AddRewardHandler(RewardType.Product, delegate(Dictionary<string, string> rewardParams)
			{
				AddProduct(GetTemplate(rewardParams["product_id"]), int.Parse(rewardParams["amount"]));
				statistic.IncrementStat(rewardParams["product_id"]+"_collected", int.Parse(rewardParams["amount"]));
			});
			rewards.AddRewardHandler(RewardType.Premium, delegate(Dictionary<string, string> rewardParams)
			{
				AddProduct(GetTemplate(PRODUCT_CURRENCY_PREMIUM), int.Parse(rewardParams["amount"]));
				statistic.IncrementStat(PRODUCT_CURRENCY_PREMIUM+"_collected", int.Parse(rewardParams["amount"]));
			});
			rewards.AddRewardHandler(RewardType.PremiumShard, delegate(Dictionary<string, string> rewardParams)
			{
				AddProduct(GetTemplate(PRODUCT_PREMIUM_SHARD), int.Parse(rewardParams["amount"]));
				statistic.IncrementStat(PRODUCT_PREMIUM_SHARD+"_collected", int.Parse(rewardParams["amount"]));
			});
		}

		public override int PriorityNum {
			get { return 3; }
		}

		/// <summary>
		/// Runs a ProductTaskAction for the task's product; GetTemplate returns null with a warning
		/// if the id is unknown.
		/// </summary>
		private void CreateTaskAction(ITask iTask)
		{
			var template = GetTemplate(iTask.TaskParams["product_id"]);
			var action = new ProductTaskAction(template, _bus);
			action.Do();
		}


		#region IInitializable implementation

		/// <summary>
		/// Both the Product and Balance registrations made in InitializeSelf are removed
		/// here.
		/// </summary>
		protected override void DeInitializeSelf()
		{
			_service.getProducts.OnComplete -= getProducts_OnComplete;
			_service.getProducts.OnError -= getProducts_OnError;

			_templates = null;
			_balanceProvider.DeregisterValidator(this,PriceType.Product);
			_balanceProvider.DeregisterValidator(this,PriceType.Balance);
		}


		/// <summary>
		/// The callbacks are attached before the request is queued so its result cannot arrive
		/// unheard; initialization only completes later, in getProducts_OnComplete.
		/// </summary>
		protected override void InitializeSelf()
		{
			_service.getProducts.OnComplete += getProducts_OnComplete;
			_service.getProducts.OnError += getProducts_OnError;

			_balanceProvider.RegisterValidator(this,PriceType.Product);
			_balanceProvider.RegisterValidator(this,PriceType.Balance);

			_service.GetProducts();
		}

		#endregion


		public IWarehouseData GetWarehouse()
		{
			return _warehouseData;
		}

		/// <summary>
		/// Linear search returning the first entry with that id, or null.
		/// </summary>
		VOUserProduct GetUserProduct(string productId)
		{
			foreach (VOUserProduct product in _warehouseData.Products)
			{
				if (product.ProductId == productId)
				{
					return product;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns 0 when the player has no entry for the id.
		/// </summary>
		public int GetProductCount(string templateId)
		{
			VOUserProduct product = _warehouseData.Products.FirstOrDefault(p => p.ProductId == templateId);
			if (product == null)
			{
				return 0;
			}

			return product.Count;
		}

		/// <summary>
		/// Sums counts of all products except those in the IgnoreWarehouseSpace category; each
		/// entry needs its ProductTemplate resolved. With 5 wood and 40 of an ignored product the
		/// result is 5.
		/// </summary>
		int _WarehouseSpaceUsed
		{
			get
			{
				return _warehouseData.Products.Where(each => !each.ProductTemplate.Categories.Contains(ProductCategory.IgnoreWarehouseSpace)).Sum(each => each.Count);
			}
		}

		/// <summary>
		/// Ignored categories are skipped here too. With 90 used and MaxSpace 100, adding 10 gives
		/// 100 &lt;= 100 and returns true; adding 11 returns false.
		/// </summary>
		public bool HasWarehouseSpace(IEnumerable<ProductCount> productsToAdd)
		{
			int productsToAddCount = 0;

			foreach (ProductCount item in productsToAdd)
			{
				if (!item.Product.Categories.Contains(ProductCategory.IgnoreWarehouseSpace))
				{
					productsToAddCount+=item.Count;
				}
			}

			return _WarehouseSpaceUsed+productsToAddCount <= _warehouseData.MaxSpace;
		}

		/// <summary>
		/// Subscribers receive both the old and the new maximum.
		/// </summary>
		public void IncreaseWarehouseSpace(int amount)
		{
			var oldMaxSpace = _warehouseData.MaxSpace;
			_warehouseData.MaxSpace += amount;
			_bus.Publish(new StorageSpaceChangedMessage(this, new VOStorage(oldMaxSpace), new VOStorage(_warehouseData.MaxSpace)));
		}

		/// <summary>
		/// Same as IncreaseWarehouseSpace with the amount subtracted; the result is not checked
		/// against space in use.
		/// </summary>
		public void DecreaseWarehouseSpace(int amount)
		{

			var oldMaxSpace = _warehouseData.MaxSpace;
			_warehouseData.MaxSpace -= amount;
			_bus.Publish(new StorageSpaceChangedMessage(this, new VOStorage(oldMaxSpace), new VOStorage(_warehouseData.MaxSpace)));
		}

		/// <summary>
		/// Price grows with purchases already made: base 100, SpaceBought 2 and exponent 1.5 give
		/// 100 * 3^1.5 = 519.6, rounded up to 520. The request is executed only when the player
		/// confirms the popup; this method itself changes neither MaxSpace nor SpaceBought.
		/// </summary>
		public void BuyWarehouseSpace()
		{
			var basePrice = _paymentManager.GetBuyOption ("warehouse_space_base");
			var finalPrice = new VOPrice()
			{
				Currency = basePrice.Currency,
				Amount = (uint)Math.Ceiling(basePrice.Amount * Math.Pow((_warehouseData.SpaceBought+1), Const.Get("warehouse_price_exponent")))
			};

			var buyWarehouseSpacePaymentRequest = new BuyWarehouseSpacePaymentRequest(finalPrice);

			buyWarehouseSpacePaymentRequest.ShowConfirmationPopup(
				Loca.Get("buy_warehouse_space_popup_title"),
				Loca.Get("buy_warehouse_space_content",
					"amount", Const.Get("buy_warehouse_space_size").ToString()
				),
				delegate(INotification _)
				{
					_paymentManager.ExecuteRequest(buyWarehouseSpacePaymentRequest);
				},
				"berateradon"
			);
		}

		/// <summary>
		/// Popup with an OK button and a second button that leads into BuyWarehouseSpace.
		/// </summary>
		public void ShowNoSpaceLeftMessage()
		{
			_bus.Publish(new ShowTextMessage(this,
				Loca.Get("warehouse_full_popup_content"),
				Loca.Get("warehouse_full_popup_title"),
				"error",
				new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_ok")),
					new NotificationButton(Loca.Get("button_buy_warehouse_space"),
						delegate(INotification _) {
							BuyWarehouseSpace();
						}
					)
				})
			);
		}

		/// <summary>
		/// A null template is ignored; otherwise the amount is added to the current count, creating
		/// the entry if absent.
		/// </summary>
		public void AddProduct(IProductTemplate product, int amount)
		{
			if (product == null)
			{
				return;
			}

			UpdateProduct((string)product.Id, amount);
			_bus.Publish(new ProductsChangedMessage(this));
		}

		public void RemoveProduct(IProductTemplate product, int amount)
		{
			// Throws through UpdateProduct if the player has no entry for the product; removing
			// more than is held clamps the count to 0.
			UpdateProduct((string)product.Id, -amount);
			_bus.Publish(new ProductsChangedMessage(this));
		}

		/// <summary>
		/// Amounts are negated and applied in order with a single ProductsChangedMessage at the
		/// end; if one entry throws, earlier ones stay applied and no message is published.
		/// </summary>
		public void RemoveProducts(List<ProductChanged> productsChanged)
		{
			foreach (var changedProduct in productsChanged)
			{
				UpdateProduct(changedProduct.ProductId, -changedProduct.Amount);
			}

			_bus.Publish(new ProductsChangedMessage(this));
		}
		
		/// <summary>
		/// Amounts are signed deltas from the server; a null list still publishes the message.
		/// CurrentFood is not read here.
		/// </summary>
		public void UpdateProducts(ProductsChanged productsChanged)
		{
			if (productsChanged.ProductsChange != null)
			{
				foreach (var product in productsChanged.ProductsChange)
				{
					UpdateProduct(product.ProductId, product.Amount);
				}
			}

			_bus.Publish(new ProductsChangedMessage(this));
		}
		
		/// <summary>
		/// Missing product with a negative amount throws; missing with a positive amount creates
		/// it. Holding 3 and applying -5 calls SetProduct with -2, which is clamped to 0.
		/// </summary>
		private void UpdateProduct(string productId, int amount)
		{	
			VOUserProduct product = GetUserProduct(productId);

			if (product == null && amount < 0)
			{
				throw new Exception("Tried to remove '" + amount + "' products with id '" + productId + "' which does not exist");
			}

			SetProduct(productId, product != null ? product.Count + amount : amount);
		}
		
		private void SetProduct(string productId, int count)
		{
			// A negative target becomes 0 with a warning rather than an exception.
			if (count < 0)
			{
				count = 0;
				Logger.Log("Tried to set product '" + productId
					+ "' to negative count.", LogLevel.Warning);
			}

			VOUserProduct product = GetUserProduct(productId);
			if (product == null)
			{
				// New entries get their template resolved at once, and report an old count of 0.
				product = new VOUserProduct { ProductId = productId, ProductTemplate = GetTemplate(productId) };
				_warehouseData.Products.Add(product);
			}

			int oldCount = product.Count;
			product.Count = count;

			// Extenders are notified before the bus message goes out.
			_handler.ForEach(delegate(IProductTemplateExtender h) { h.ProductAmountChanged(product, oldCount, count); });
			_bus.Publish(new ProductCountChangedMessage(this, productId, oldCount, count));
		}

		public IEnumerable<IProductTemplate> GetTemplates()
		{
			// Cast is lazy; enumeration reads _templates as it is at that time.
			return _templates.Cast<IProductTemplate>();
		}

		/// <summary>
		/// First template with that id; an unknown id logs a warning and returns null.
		/// </summary>
		public IProductTemplate GetTemplate(string templateId)
		{
			foreach (IProductTemplate template in _templates)
			{
				if (template.Id == templateId)
				{
					return template;
				}
			}

			Logger.Log("Product with identifier '" + templateId + "' does not exist!", LogLevel.Warning);
			return null;
		}

		/// <summary>
		/// Same lookup by skin name, returning the first match or null.
		/// </summary>
		public IProductTemplate GetTemplateBySkin(string skinName)
		{
			foreach (IProductTemplate template in _templates)
			{
				if (template.Skin == skinName)
				{
					return template;
				}
			}

			Logger.Log("Skin with name '" + skinName + "' does not exist!", LogLevel.Warning);
			return null;
		}

		/// <summary>
		/// Lists only the shortfall: needing 5 and holding 2 yields an entry of 3; fully held
		/// products are left out, so the result is empty when nothing is missing.
		/// </summary>
		public IEnumerable<ProductCount> GetMissingProducts(IEnumerable<ProductCount> neededProducts)
		{
			List<ProductCount> missingProducts = new List<ProductCount>();

			foreach (ProductCount productCount in neededProducts)
			{
				int count = GetProductCount((string)productCount.Product.Id);

				if (count < productCount.Count)
				{
					missingProducts.Add(new ProductCount { Product = productCount.Product, Count = productCount.Count - count });
				}
			}

			return missingProducts;
		}

		// Data manipulation support

		public void RegisterProductInfoHandler(IProductTemplateExtender handler)
		{
			// Duplicate registrations are ignored. If templates (and the warehouse) are already
			// loaded, the new handler is applied to them at once.
			if (!_handler.Contains(handler))
			{
				// When templates are already loaded, the new handler's data is applied at once so
				// late registration matches earlier ones; warehouse products are covered here only
				// if user data has also arrived, otherwise SetTemplatesInWarehouse applies it
				// later.
				_handler.Add(handler);

				// check if we already have received user and product information.
				if (_templates != null)
				{
					_templates.ForEach((VOProductTemplate t) => t.AddExtensionData(handler.GetExtensionData(t, t.ExtensionInfoToken)));
					if (_warehouseData != null)
						_warehouseData.Products.ForEach((VOUserProduct p) => p.AddExtensionData(handler.GetExtensionData(p, p.ExtensionInfoToken)));
				}
			}
		}

		private void AddProductInfoData(VOProductTemplate template)
		{
			// Handlers that return null contribute no extension.
			foreach (IProductTemplateExtender handler in _handler)
			{
				IProductTemplateExtension extension = handler.GetExtensionData(template, template.ExtensionInfoToken);
				if (extension != null)
				{
					template.AddExtensionData(extension);
				}
			}
		}

		private void AddProductInfoData(VOUserProduct product)
		{
			foreach (IProductTemplateExtender handler in _handler)
			{
				IUserProductExtension extension = handler.GetExtensionData(product, product.ExtensionInfoToken);
				if (extension != null)
				{
					product.AddExtensionData(extension);
				}
			}
		}

		/// <summary>
		/// Whether linking happens now depends on the templates; if they are still missing,
		/// getProducts_OnComplete does it later.
		/// </summary>
		private void OnUserReceived(UserDataReceivedMessage msg)
		{
			this._warehouseData=msg.UserData.Warehouse;
			SetTemplatesInWarehouse();
		}

		private void SetTemplatesInWarehouse()
		{
			// Templates are resolved on every product before extension data is added, and the
			// change message is published only when both inputs exist.
			if (_warehouseData != null && _templates != null)
			{
				_warehouseData.Products.ForEach((VOUserProduct p) => p.ProductTemplate = GetTemplate(p.ProductId));
				_warehouseData.Products.ForEach((VOUserProduct product) => AddProductInfoData(product));

				_bus.Publish(new ProductsChangedMessage(this));
			}
		}

		/// <summary>
		/// Steps in order: keep the templates, add extension data, link the warehouse, clear the
		/// stored response's Products (_templates still holds the list), then mark the service
		/// initialized.
		/// </summary>
		private void getProducts_OnComplete(GetProductsResponse response)
		{
			_getProductsResponse = response;
			_templates = response.Products;
			_templates.ForEach(a => AddProductInfoData(a));
			SetTemplatesInWarehouse();
			_getProductsResponse.Products=null;
			this.IsInitializedSelf = true;

		}

		/// <summary>
		/// Only logs, so IsInitializedSelf stays unset after a failed call.
		/// </summary>
		private void getProducts_OnError(WebError error)
		{
			Logger.Log("[Products]Error during getProducts: " + error.message, LogLevel.Error);
		}


		#region IPriceValidator Methods

		/// <summary>
		/// A Balance price is read as that amount of the premium currency product; any other type
		/// is cast to ProductPrice, which throws InvalidCastException if it is not one. Price 10
		/// for amount 3 requires a count of at least 30, and a missing entry fails with Balance.
		/// </summary>
		public PaymentFailure HasSufficientBalance(IBasePrice price, uint amount)
		{
			ProductPrice productPrice=null;
			if(price.Type==PriceType.Balance)
			{
				productPrice=new ProductPrice() { Amount=price.Amount, ProductId=(MongoId)PRODUCT_CURRENCY_PREMIUM};
			}
			else
			{
				productPrice=(ProductPrice)price;
			}
			VOUserProduct userProduct=GetUserProduct((string)productPrice.ProductId);
			if(userProduct==null || userProduct.Count < productPrice.Amount*amount)
			{
				return PaymentFailure.Balance;
			}

			return PaymentFailure.None;
		}

		/// <summary>
		/// Same conversion as HasSufficientBalance; price 10 for amount 3 removes 30 products and
		/// returns 30 as a boxed uint.
		/// </summary>
		public object Pay(IBasePrice price, uint amount)
		{
			ProductPrice productPrice=null;
			if(price.Type==PriceType.Balance)
			{
				productPrice=new ProductPrice() { Amount=price.Amount, ProductId=(MongoId)PRODUCT_CURRENCY_PREMIUM};
			}
			else
			{
				productPrice=(ProductPrice)price;
			}
			RemoveProduct(GetTemplate((string)productPrice.ProductId), (int)productPrice.Amount*(int)amount);

			return productPrice.Amount*amount;
		}

		/// <summary>
		/// Balance prices get a popup whose title and text keys use the lowercased currency name
		/// and whose button opens the payment window; product prices get a popup with only an OK
		/// button.
		/// </summary>
		public ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure=PaymentFailure.None)
		{
			if(price.Type==PriceType.Balance)
			{
				VOPrice _price=(VOPrice)price;
				IPrice negativeStonieResource = new VOPrice((uint)GetProductCount(PRODUCT_CURRENCY_PREMIUM), _price.Currency);
				string buttonTranslationCode="alert_button_bank";
				string title = Loca.Get("purchase_error_balance_"+_price.Currency.ToString().ToLower()+"_title");
				string content = Loca.Get("purchase_error_balance_"+_price.Currency.ToString().ToLower()+"_text");

				return new ShowPopupMessage(this, new NotificationConfig
					(
						typeof(StandardNotification),
						new NotificationButton[] {
							new NotificationButton(
								Loca.Get(buttonTranslationCode),
								OnGotoBank
							)
						},
						new StandardNotificationData()
						{
							Title=title,
							Content=content,
							Icon= _price.Currency==Currency.Default ? "icon_currency_premium": "icon_currency_premium",
							Prices= new PriceAmount[]{new PriceAmount(_price, amount)},
							ShowInForeignPark=true
						})
				);
			}
			else
			{
				ProductPrice productPrice=(ProductPrice)price;
				IBasePrice negativeStonieResource = productPrice;
				string buttonTranslationCode="alert_button_ok";
				string title = Loca.Get("purchase_error_balance_product_title");
				string content = Loca.Get("purchase_error_balance_product_text");
				
				return new ShowPopupMessage(this, new NotificationConfig
					(
						typeof(StandardNotification),
						new NotificationButton[] {
							new NotificationButton(
								Loca.Get(buttonTranslationCode)
							)
						},
						new StandardNotificationData()
						{
							Title=title,
							Content=content,
							Icon=null,
							Prices= new PriceAmount[]{new PriceAmount(negativeStonieResource, amount)}
						})
				);
			}
		}
		/// <summary>
		/// Takes the concrete payment manager from ServiceLocator rather than the injected
		/// _paymentManager.
		/// </summary>
		void OnGotoBank(INotification not)
		{
			ServiceLocator.Instance.GetService<Alvario.Stonies.Payment.PaymentManager>().ShowPaymentWindow();
		}

		#endregion IPriceValidator Methods

		/// <summary>
		/// When any is true, execute runs only after the player confirms a popup priced at count
		/// premium currency; the popup text key is "popup_premium_resource_" plus name. Otherwise
		/// execute runs at once. No balance check or payment happens in this method.
		/// </summary>
		public void ValidatePremiumResource(string name, bool any, uint count, Action execute)
		{
			if (any)
			{
				ProductPrice productPrice=new ProductPrice() { ProductId=(MongoId)PRODUCT_CURRENCY_PREMIUM, Amount=count};

				NotificationConfig spendConfig = NotificationConfigBuilder.CreatePopupNotificationConfig
					(
						Loca.Get("popup_premium_resource_title"),
						Loca.Get("popup_premium_resource_"+name, "amount", count.ToString()),
						delegate(INotification _) {
							execute();
						},
						new IBasePrice[]{productPrice},
						"berateradon"
					);

			_bus.Publish( new ShowPopupMessage(this, spendConfig) );
			}
			else
			{
				execute();
			}
		}


		/// <summary>
		/// Null before the products call completes; afterwards its Products list is null.
		/// </summary>
		public GetProductsResponse GetProductsResponse()
		{
			return _getProductsResponse;
		}
	}
}

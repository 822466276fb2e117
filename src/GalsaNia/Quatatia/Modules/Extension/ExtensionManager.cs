/*
 * Tracks which park extensions exist and which parts of a 512×512 grid they unlock. It also starts
 * buying a new extension. Extension rectangles come from the manifest through Load, and prices and
 * respawn data come from the server through ExtensionService. Initialization finishes only after
 * both have arrived, in either order. SetPark fills the grid from the park's unlocked ids, and
 * later ParkExtendedMessage events add to it. It also registers the "charge" and "extend" task
 * types with the task factory.
 */
using GalsaNia.Core;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Extension.Tasks;
using GalsaNia.Quatatia.Modules.Extensions.Tasks;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Extension
{
	public class ExtensionManager : InitializableService, IExtensionManager, IGraphLoader
	{
		/// <summary>
		/// Filled by Load, which may run more than once and appends each time.
		/// </summary>
		private List<ExtensionDef> _definitions;
		/// <summary>
		/// Server extensions, kept sorted by ascending EvoLevel; later lookups take the last match
		/// as the highest level.
		/// </summary>
		private List<VOParkExtension> _extensions;
		private bool _extensionsLoaded;

		private ExtensionService _extensionService;
		private IProductManager _productManager;
		private IParkManager _parkManager;
		private IPaymentManager _paymentManager;

		/// <summary>
		/// Indexed [x, y]; a cell holds 1 once an unlocked extension covers it, otherwise 0.
		/// </summary>
		private byte[,] _map;
		/// <summary>
		/// One shared instance that GetAccessibleBounds overwrites and returns on every call, so an
		/// earlier result changes too.
		/// </summary>
		private Rectangle2D _bounds;

		public ExtensionManager(IMessageBus bus,  ExtensionService service, IProductManager productManager, ITaskFactory taskFactory, IPaymentManager paymentManager) : base(bus)
		{
			_extensionService = service;
			_productManager = productManager;
			_parkManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Current.ParkManager;
			_paymentManager = paymentManager;

			// A "charge" task counts toward taskParams "amount", tracking progress through the
			// park manager for the given object_id.
			taskFactory.AddTaskCreationHandler("charge", (taskParams, startCount, active) =>
			{

				CountingTask task = new CountingTask(float.Parse(taskParams["amount"]), 0f, active, new ChargedProgress(_parkManager, taskParams["object_id"]));
				task.AddTrigger(new GalsaNia.Quatatia.Modules.Extensions.Tasks.ChargedTrigger (bus));
				task.IconProvider = new Modules.Tasks.TaskIconProvider.TaskIconImageProvider("blitz_i");
				task.Action = new DoTaskAction (CreateChargeTaskAction);
                    
				return task;
			});

			// An "extend" task counts toward "amount", tracking progress through this manager for
			// the given extension_id.
			taskFactory.AddTaskCreationHandler("extend", (taskParams, startCount, active) =>
			{

				CountingTask task = new CountingTask(float.Parse(taskParams["amount"]),0f, active, new ExtensionProgress(this, taskParams["extension_id"]));
				task.AddTrigger(new GalsaNia.Quatatia.Modules.Extensions.Tasks.ExtensionTrigger (bus));
				task.IconProvider = new Modules.Tasks.TaskIconProvider.TaskIconImageProvider("opfern");
				task.Action = new DoTaskAction (CreateExtendTaskAction);

				return task;
			});

			_bounds = new Rectangle2D (0, 0, 0, 0, 0, 0);
		}

		/// <summary>
		/// The flag passed to ExtensionsTaskAction is false here and true for the charge action
		/// below.
		/// </summary>
		private void CreateExtendTaskAction(ITask iTask)
		{
			ExtensionsTaskAction action = new ExtensionsTaskAction (iTask.TaskParams ["extension_id"],false);
			action.Do ();
		}

		private void CreateChargeTaskAction(ITask iTask)
		{
			ExtensionsTaskAction action = new ExtensionsTaskAction (iTask.TaskParams ["object_id"],true);
			action.Do ();
		}

		/// <summary>
		/// Handlers are attached before the request is queued, so a reply can always reach
		/// getExtensions_OnComplete.
		/// </summary>
		protected override void InitializeSelf ()
		{
			if (_extensions == null)
			{
				_extensions = new List<VOParkExtension>();
			}

			_extensionService.getExtensions.OnComplete += getExtensions_OnComplete;
			_extensionService.getExtensions.OnError += getExtensions_OnError;

			AddSubscribtionForCleanup(_bus.Subscribe<Quatatia.Park.Messages.ParkExtendedMessage>(OnParkExtended));

			_extensionService.GetExtensions ();
		}

		public override int PriorityNum
		{
			get {
				return 3;
			}
		}

        public override GalsaNia.Core.Application.InitPriority Priority { get { return InitPriority.Normal; } }

        /// <summary>
        /// getExtensions_OnComplete looks up cost templates in the product manager, which is listed
        /// here.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
		{
			get
			{

				return new List<IInitializable> {
					_productManager
				};
			}
		}

		protected override void DeInitializeSelf ()
		{
			// A restarted game fetches the server list again, so the manifest's definitions alone do not finish it.
			_extensions = null;
			_extensionsLoaded = false;
		}

		/// <summary>
		/// Clears the grid, then marks every extension the park lists as unlocked. GetExtensionDef
		/// needs the definitions loaded before this runs.
		/// </summary>
		public void SetPark(IPark park)
		{
			_parkManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Current.ParkManager;
			_map = new byte[512,512];
			for (var i = 0; i < 512; i++)
			{
				for (var j = 0; j < 512; j++)
				{
					_map[i,j] = 0;
				}
			}

			foreach (string extensionId in park.UnlockedExtensions)
			{
				UnlockArea(extensionId);
			}

		}

		/// <summary>
		/// Marks a half-open range: a def at x 10, width 5 sets columns 10 through 14.
		/// </summary>
		private void UnlockArea(MongoId extensionId)
		{
			var def = GetExtensionDef(extensionId);
			int baseX = def.Position.X;
			int baseY = def.Position.Y;
			int sizeX = def.Width;
			int sizeY = def.Height;
			for (int x = baseX; x < baseX + sizeX; x++)
			{
				for (int y = baseY; y < baseY + sizeY; y++)
				{
					_map[x, y] = 1;
				}
			}
		}

		/// <summary>
		/// The area is marked first, then respawn entries are added for the newly reached level.
		/// </summary>
		private void OnParkExtended(GalsaNia.Quatatia.Park.Messages.ParkExtendedMessage message)
		{
			UnlockArea(message.ExtensionId);
			UpdateMaterialSupplierRespawnRemainings();
		}

		/// <summary>
		/// Adds an entry only for suppliers not yet tracked, starting at the respawn info's
		/// ChargeTime. Existing remaining times are left as they are.
		/// </summary>
		private void UpdateMaterialSupplierRespawnRemainings()
		{
			foreach (VOMaterialSupplierRespawnInfo respawnInfo in GetMaterialSupplierRespawnInfos())
			{
				if (!_parkManager.ParkData.MaterialSupplierRespawnRemainings
					.ContainsKey(respawnInfo.MaterialSupplierId))
				{
					_parkManager.ParkData.MaterialSupplierRespawnRemainings
						.Add(respawnInfo.MaterialSupplierId, new VOMaterialSupplierRespawnRemaining () { Remaining = respawnInfo.ChargeTime });
				}
			}
		}

		/// <summary>
		/// Sorts by EvoLevel and attaches the product template to each cost entry so later code can
		/// read entry.Product.
		/// </summary>
		private void getExtensions_OnComplete(List<VOParkExtension> response)
		{
			_extensions = response.OrderBy (e => e.EvoLevel).ToList ();
			_extensionsLoaded = true;
			_extensions.ForEach (c =>
			{
				if (c.Cost != null)
				{
					c.Cost.ForEach (entry =>
					{
						entry.Product = _productManager.GetTemplate (entry.ProductId);
					});
				}
			});

			// Completes initialization only if Load has already delivered definitions; otherwise
			// Load completes it.
			if (!IsInitialized && _definitions != null)
			{
				IsInitializedSelf = true;
			}
		}

		private void getExtensions_OnError(WebError error)
		{
			Logger.Log("[ParkExtensions]Error during getExtensions: "+error.message, LogLevel.Error);
		}

		/// <summary>
		/// The id string is cast to MongoId for comparison. First throws InvalidOperationException
		/// when nothing matches.
		/// </summary>
		public ExtensionDef GetExtensionDef(MongoId id)
		{
			return _definitions.First(e => (MongoId)e.Id == id);
		}

		public bool IsPositionUnlocked(int x, int y)
		{
			return _map[x, y] == 1;
		}

		/// <summary>
		/// Returns the first definition, in manifest order, that the current park has unlocked and
		/// that contains the point. Otherwise it falls back to the definition with id "Level01".
		/// </summary>
		public ExtensionDef GetDefContainingPosition(int x, int y)
		{
			foreach (var def in _definitions) {
				if (HasUserExtension(def.Id) && def.Contains(x, y) ) {
					return def;
				}
			}
			//return first extension as an fallback
			return _definitions.First(e => e.Id == "Level01");
		}

		//IExtensionManager
		public IEnumerable<IParkExtension> GetUserExtensions()
		{
			// Filters the server list, in EvoLevel order, down to extensions the current park has
			// unlocked.
			return _extensions.Where(e => HasUserExtension(e.id)).Cast<IParkExtension>();
		}

		public IParkExtension GetExtension(MongoId extensionId)
		{
			return _extensions.FirstOrDefault(c => c._id == extensionId);
		}

        /// <summary>
        /// Checks the park held by _parkManager. It returns false while that park has no data yet.
        /// </summary>
        public bool HasUserExtension(string extensionId)
        {
			if (_parkManager.ParkData==null)
			{
				return false;
			}

			foreach (string id in _parkManager.ParkData.UnlockedExtensions)
			{
				if (id == extensionId)
				{
					return true;
				}
			}

			return false;
        }

        /// <summary>
        /// Passes only the quantity of the first premium-currency cost entry to the premium check,
        /// which runs _ExtendPark through its execute callback.
        /// </summary>
        public void ExtendPark(ExtensionBuildingDataProvider extensionProvider)
        {
			var productryPremiumCost = extensionProvider.Extension.Cost.Where(entry => entry.Product.Id == ProductManager.PRODUCT_CURRENCY_PREMIUM);

			var hasPremiumCost = productryPremiumCost.Any();
			var premiumCost = (uint)(hasPremiumCost ? productryPremiumCost.First().Quantity : 0);

			_productManager.ValidatePremiumResource("parkextension", any:  hasPremiumCost, count: premiumCost, execute: () => _ExtendPark(extensionProvider));
        }

		void _ExtendPark(ExtensionBuildingDataProvider extensionProvider)
		{
			// An extension already unlocked is never bought again.
			if (HasUserExtension(extensionProvider.Extension.id))
			{
				return;
			}

			var productCount = new List<ProductCount>();
			var productChanged = new List<ProductChanged>();
			foreach (var cost in extensionProvider.Extension.Cost) 
			{
				productCount.Add (new ProductCount (){ Product = cost.Product, Count = cost.Quantity });
				productChanged.Add (new ProductChanged (){ProductId = cost.Product.Id, Amount = cost.Quantity});
			}

				// A missing product priced at 0 cannot be bought, so that case shows an error
				// popup instead of offering a purchase.
				var missingResources = _productManager.GetMissingProducts (productCount);
				var ExtendParkCommand = new ExtendParkCommand (extensionProvider, productChanged);
				
				if (missingResources.Any (e => e.Product.Price == 0f))
				{
					_bus.Publish (new ShowTextMessage (this, Loca.Get ("may_not_buy_product_popup_content"), Loca.Get ("may_not_buy_product_popup_title"), "error"));
				} else
				if (missingResources.Any ()) {
				
					var extendParams = new Dictionary<string,object> ();
					extendParams.Add ("object_type", "extension_shrine");
					extendParams.Add ("object_id", extensionProvider.Extension.id.Value);

					// Wraps the extend command so it can run once the missing products are bought
					// through the payment manager after the player confirms.
					var buyMissing = new BuyMissingProductsCommand (missingResources, ExtendParkCommand, extendParams);

					buyMissing.ShowConfirmationPopup (Loca.Get ("popup_buy_missing_resources_title"), Loca.Get ("popup_buy_missing_resources_extension"), _ => _paymentManager.ExecuteRequest(buyMissing), "berateradon");

				} else {
					ExtendParkCommand.Execute ();
				}
		}

                /// <summary>
                /// Completes initialization only when the server list has already arrived.
                /// </summary>
                public void Load(IGraphSerializer element)
		{
			if (_definitions == null)
			{
				_definitions = new List<ExtensionDef>();
			}

			foreach (IGraphSerializer extensionSec in element.GetChildNodes("extension"))
			{
				ExtensionDef newDef = new ExtensionDef(extensionSec);
				_definitions.Add(newDef);
			}

			if (!IsInitialized && _extensionsLoaded)
			{
				IsInitializedSelf = true;
			}
		}

		//IExtensionManager
		public Rectangle2D GetAccessibleBounds(int x, int y)
		{
			// Without a grid from SetPark this returns null.
			if (_map != null)
			{
				int minX = Int32.MaxValue;
				int maxX = Int32.MinValue;
				int minY = Int32.MaxValue;
				int maxY = Int32.MinValue;

				// Each scan stops at the first unlocked cell: left to right along row y, then
				// right to left, then the same along column x.
				for (int tx = 0; tx < 512 && minX == Int32.MaxValue; tx++)
				{
					if (_map[tx, y] == 1)
					{
						minX = tx;
					}
				}

				for (int tx = 511; tx >= 0 && maxX == Int32.MinValue; tx--)
				{
					if (_map[tx, y] == 1)
					{
						maxX = tx;
					}
				}

				for (int ty = 0; ty < 512 && minY == Int32.MaxValue; ty++)
				{
					if (_map[x, ty] == 1)
					{
						minY = ty;
					}
				}

				for (int ty = 511; ty >= 0 && maxY == Int32.MinValue; ty--)
				{
					if (_map[x, ty] == 1)
					{
						maxY = ty;
					}
				}

				// Width and Height are max minus min. For example, unlocked columns 100–199 give X
				// 100 and Width 99.
				_bounds.X = minX;
				_bounds.Y = minY;
				_bounds.Width = (maxX - minX);
				_bounds.Height = (maxY - minY);

				return _bounds;

			}

			return null;

		}

		/// <summary>
		/// Takes the highest-EvoLevel extension unlocked in the current park.
		/// </summary>
		public IEnumerable<VOMaterialSupplierRespawnInfo> GetMaterialSupplierRespawnInfos()
		{
			return _extensions.LastOrDefault (e => HasUserExtension(e.id.Value)).RespawnInfos;
		}

		/// <summary>
		/// Same as above, but checked against the Own park through HasPlayingUserExtension.
		/// </summary>
		public IEnumerable<VOMaterialSupplierRespawnInfo> GetMaterialSupplierRespawnInfosForUser()
		{
			return _extensions.LastOrDefault (e => HasPlayingUserExtension(e.id.Value)).RespawnInfos;
		}

        public bool HasPlayingUserExtension(string extensionId)
        {
			// Reads the Own park manager from the instance manager, rather than the Current one
			// stored in _parkManager.
			IParkManager parkMngr = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;

			if (parkMngr.ParkData==null)
			{
				return false;
			}
            
            foreach (string id in parkMngr.ParkData.UnlockedExtensions)
            {
                if (id == extensionId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

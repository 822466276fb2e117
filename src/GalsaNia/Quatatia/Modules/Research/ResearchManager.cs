/*
 * Holds the research catalogue and the list of finished research ids, and turns player actions on
 * the research building into commands and UI messages. Initialization waits for the product
 * manager, then asks ResearchService for the catalogue; the completion callback sorts it, resolves
 * product templates and marks the service initialized. The finished-id list comes from user data
 * messages and grows as ResearchFinishedMessage arrives, with one popup for each new id. Starting
 * a research first passes a premium-currency check, then either buys missing products or runs
 * StartResearchCommand directly. The constructor also registers task handlers for research goals
 * and evolution-level waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Research.Commands;
using GalsaNia.Quatatia.Modules.Research.Notifications;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products.Commands;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Research
{
	public class ResearchManager : InitializableService, IResearchManager
	{
		/// <summary>
		/// Suffix added to a research id to form its statistic key; for id "r1" the key is
		/// "r1_researched", which both the task progress and its trigger watch.
		/// </summary>
		public const string STAT_RESEARCHED = "_researched";

		/// <summary>
		/// Ids of completed researches. User data replaces the whole list, and InitializeSelf
		/// creates an empty one only if none has arrived yet.
		/// </summary>
		List<MongoId> _finishedResearches;

		readonly IPaymentManager _paymentManager;
		readonly IProductManager _productManager;

		/// <summary>
		/// Catalogue sorted by EvoLevel. It stays null until the service response arrives, so the
		/// lookup methods below need initialization to have finished.
		/// </summary>
		List<VOResearch> _researches;
		readonly ResearchService _researchService;

		public ResearchManager(IMessageBus bus, ResearchService service, IProductManager productManager, ITaskFactory taskFactory, IStatistics statistic, IRewardManager rewards, IPaymentManager paymentManager) : base(bus)
		{
			_researchService = service;
			_productManager = productManager;
			_paymentManager = paymentManager;

			// Research goals count from 0 up to the given amount, read progress from the statistic
			// keyed by research id plus the suffix, and re-check whenever that statistic changes.
			taskFactory.AddTaskCreationHandler("research", (Dictionary<string, string> taskParams, float startCount, bool active) =>
			{
				ITask task = new CountingTask(float.Parse(taskParams["amount"]), 0f, active, new StatisticTaskProgress(statistic, taskParams["research_id"] + STAT_RESEARCHED, false));
				task.AddTrigger(new StatisticChangedTrigger(_bus, taskParams["research_id"] + STAT_RESEARCHED));

				task.IconProvider = new TaskIconImageProvider("research/" + taskParams["research_id"]);
				task.Action = CreateTaskAction;
				return task;
			});

			taskFactory.AddTaskCreationHandler("evolevelWait", CreateWaitingTaskHandler);

			// Subscribed in the constructor, so user data published before initialization still
			// sets the finished list.
			bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
			bus.Subscribe<ResearchFinishedMessage>(OnResearchFinished);
		}

		ITask CreateWaitingTaskHandler(Dictionary<string, string> taskParams, float startCount, bool active)
		{
			// Waits from start_evolevel to target_evolevel. Both values are parsed as floats, and
			// the task's action does nothing.
			ITask task = new WaitForEpochTask(float.Parse(taskParams["target_evolevel"]), float.Parse(taskParams["start_evolevel"]), active);
			task.Action = _ => { };
			return task;
		}

		public override int PriorityNum { get { return 3; } }
		public override InitPriority Priority { get { return InitPriority.Normal; } }

		/// <summary>
		/// Declared as a dependency because the catalogue callback resolves product templates
		/// through the product manager.
		/// </summary>
		protected override IEnumerable<IInitializable> Dependencies { get { return new[] { _productManager }; } }

		public void OpenResearchWindow()
		{
			IEntityManager entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;
			GameEntity entity = entityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(each => each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.RESEARCH);

			if (entity != null)
			{
				var researchSlots = entity.GetModule<BuildingDataProvider>().Data.research_slots;

				// Returns without opening the window while any slot is running or queued; nothing
				// happens either when the park has no research building.
				if (researchSlots.Exists(rs => rs.Started || rs.Planned))
				{
					return;
				}

				_bus.Publish(new Navigate(this, typeof(ResearchWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ResearchWindowAction(entity.GetModule<BuildingDataProvider>(), ResearchWindowState.Research, null), true));
			}
		}

		public void CancelResearch(IResearchSlot slot, GameEntity building, bool showConfirmation)
		{

			// Only a running slot asks for confirmation, and the popup's OK button calls the
			// private overload; other slots are cancelled at once.
			if (slot.Started && showConfirmation)
			{
				_bus.Publish(new ShowTextMessage(this, Loca.Get("popup_cancel_production_content"), Loca.Get("production_button_abort"), string.Empty, new NotificationButton(Loca.Get("alert_button_ok"), _ => CancelResearch(slot, building))));
			}
			else
			{
				CancelResearch(slot, building);
			}
		}

		void CancelResearch(IResearchSlot slot, GameEntity building)
		{
			// Reads as (started and either without a completion time or with time left) or
			// planned. A started slot whose remaining seconds reached 0 is left as it is.
			if (slot.Started && (slot.CompletionTime == null || slot.CompletionTime.GetRemainingSeconds() > 0) || slot.Planned)
			{
				var command = new CancelResearchCommand(slot, building);
				command.Execute();

				_bus.Publish(new HideAllPinsMessage(this, building.GetModule<PinModule>()));
				_bus.Publish(new HideIngameInfoMessage(this, typeof(ResearchIngameInfo), building, true));
			}
		}

		public IEnumerable<IResearch> GetResearchesForBuilding(string buildingTemplateId)
		{
			return _researches.Where(c => c.BuildingId == buildingTemplateId).Cast<IResearch>();
		}

		public IEnumerable<IResearch> GetResearchesForBuildingAndEvoLevel(string buildingTemplateId, int evoLevel)
		{
			return _researches.Where(c => c.BuildingId == buildingTemplateId && c.EvoLevel == evoLevel).Cast<IResearch>();
		}

		public IEnumerable<IResearch> GetRequiredResearchesForConstruction(string id)
		{
			// Matches researches with any reward whose params carry an object_id equal to id;
			// rewards without params are skipped.
			return _researches.Where(c => c.Rewards != null && c.Rewards.Any(r => r.Params != null && r.Params.ContainsKey("object_id") && r.Params["object_id"] == id)).Cast<IResearch>();
		}

		public int GetMaxEvoLevelForBuilding(string buildingTemplateId)
		{
			var researches = GetResearchesForBuilding(buildingTemplateId);
			// Stays 0 when the building has no researches.
			int maxEvoLevel = 0;

			foreach (VOResearch research in researches)
			{
				if (research.EvoLevel > maxEvoLevel)
				{
					maxEvoLevel = research.EvoLevel;
				}
			}

			return maxEvoLevel;
		}

		public int GetMinEvoLevelForBuilding(string buildingTemplateId)
		{
			var researches = GetResearchesForBuilding(buildingTemplateId);
			// Starts at 9999, which is also the result when the building has no researches; levels
			// 2 and 4 give 2.
			int minEvoLevel = 9999;

			foreach (VOResearch research in researches)
			{
				if (research.EvoLevel < minEvoLevel)
				{
					minEvoLevel = research.EvoLevel;
				}
			}

			return minEvoLevel;
		}

		public bool IsResearching
		{
			get
			{
				var researchBuilding = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Where(each => each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.RESEARCH).FirstOrDefault();

				// Without a research building, FirstOrDefault yields null and this returns
				// false.
				return researchBuilding != null && researchBuilding.GetModule<BuildingDataProvider>().Data.research_slots.Exists(rs => rs.Started);
			}
		}

		public IResearch GetResearch(string researchId)
		{
			return _researches.FirstOrDefault(c => c.Id == researchId);
		}

		public void UpdateResearchSlots(List<JToken> slots)
		{
			foreach (var slot in slots)
			{
				UpdateResearchSlot(slot);
			}
		}

		public bool IsResearchFinished(MongoId identifier)
		{
			// Compares ids by Value, so separate MongoId instances holding the same value count as
			// the same research.
			return _finishedResearches.FirstOrDefault((id) => id.Value == identifier.Value) != null;
		}

		public IEnumerable<ProductCount> GetMissingProducts(IResearch research)
		{
			// Turns each product source into a template plus quantity, then leaves the shortage
			// calculation to the product manager.
			List<ProductCount> prouctCountList = new List<ProductCount>();

			foreach (var entry in research.ProductSources)
			{
				prouctCountList.Add(new ProductCount
				{
					Count = entry.Quantity,
					Product = _productManager.GetTemplate(entry.Product.Id)
				});
			}

			return _productManager.GetMissingProducts(prouctCountList);
		}

		public void StartResearch(IResearchSlot slot, GameEntity building)
		{
			// Only the first premium-currency source counts; with none, hasPremiumCosts is false
			// and the amount is 0. The actual start waits for the validation callback.
			var premiumCosts = slot.Research.ProductSources.Where(entry => entry.Product.Id == ProductManager.PRODUCT_CURRENCY_PREMIUM);
			bool hasPremiumCosts = premiumCosts.Any();
			uint premiumCostsAmount = (uint)(hasPremiumCosts ? premiumCosts.First().Quantity : 0);

			_productManager.ValidatePremiumResource("research", hasPremiumCosts, premiumCostsAmount, () => _StartResearch(slot, building));
		}

		void CreateTaskAction(ITask iTask)
		{
			GameEntity entity = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(each => each.GetModule<BuildingDataProvider>().BuildingType == BuildingType.RESEARCH);

			if (entity != null)
			{
				var researchSlots = entity.GetModule<BuildingDataProvider>().Data.research_slots;

				// While research is running, the camera only focuses the building. Otherwise the
				// window opens preselected on the task's research_id, and then the camera focuses.
				if (researchSlots.Exists(rs => rs.Started))
				{
					_bus.Publish(new FocusMessage(entity.Spatial.CenterCell, this, true));
					return;
				}

				_bus.Publish(new Navigate(this, typeof(ResearchWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new ResearchWindowAction(entity.GetModule<BuildingDataProvider>(), ResearchWindowState.Research, iTask.TaskParams["research_id"]), true));
				_bus.Publish(new FocusMessage(entity.Spatial.CenterCell, this, true));

			}
		}

		protected override void DeInitializeSelf()
		{
		}

		protected override void InitializeSelf()
		{
			if (_finishedResearches == null)
			{
				_finishedResearches = new List<MongoId>();
			}

			// Handlers are attached before the request is queued, so the response is handled
			// whenever it arrives.
			_researchService.getResearches.OnComplete += getResearches_OnComplete;
			_researchService.getResearches.OnError += getResearches_OnError;

			AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(OnEntitiesAdded));
			_researchService.GetResearches();
		}

		IResearchSlot UpdateResearchSlot(JToken slot, bool addIfNotExists = true)
		{
			VOResearchSlot voSlot = new VOResearchSlot();
			Converter.PopulateObject(voSlot, slot.ToString(Newtonsoft.Json.Formatting.None));
			voSlot.Planned = false;
			return null;
		}

		void _StartResearch(IResearchSlot slot, GameEntity building)
		{
			var products = GetMissingProducts(slot.Research);
			var command = new StartResearchCommand(slot, slot.Research, building);

			// Products priced 0 cannot be bought, so any such shortage shows an error and nothing
			// starts.
			if (products.Any(e => e.Product.Price == 0f))
			{
				_bus.Publish(new ShowTextMessage(this, Loca.Get("may_not_buy_product_popup_content"), Loca.Get("may_not_buy_product_popup_title"), "error"));
			}
			else if (products.Count() > 0)
			{
				// The context names the slot type and research for the purchase. The buy command
				// wraps the start command, and confirming the popup sends it through the payment
				// manager.
				Dictionary<string, object> Context = new Dictionary<string, object>();
				Context.Add("object_type", WorkingPlaceType.RESEARCH_SLOT.TypeString);
				Context.Add("object_id", slot.ResearchId);
				var buyCommand = new BuyMissingProductsCommand(products, command, Context);
				buyCommand.ShowConfirmationPopup(Loca.Get("popup_buy_missing_resources_title"), Loca.Get("popup_buy_missing_resources_research"), _ => _paymentManager.ExecuteRequest(buyCommand), "berateradon", null, false);
			}
			else
			{
				// No products are missing, so the research starts at once.
				command.Execute();
			}
		}

		void getResearches_OnError(GalsaNia.Core.WebServices.WebError obj)
		{
			Logger.Log("[Research]Error during getResearches: " + obj.message, LogLevel.Error);
		}

		void getResearches_OnComplete(List<VOResearch> response)
		{
			// Ascending EvoLevel order makes every lookup return lower levels first; each source's
			// product template is resolved once here.
			_researches = response.OrderBy(e => e.EvoLevel).ToList();
			_researches.ForEach(c =>
			{
				if (c.Sources != null)
				{
					c.Sources.ForEach(entry => entry.Product = _productManager.GetTemplate(entry.ProductId));
				}
			});

			// Only the first response completes initialization; later responses just replace the
			// catalogue.
			if (!IsInitialized)
			{
				IsInitializedSelf = true;
			}
		}

		void getProductionSlots_OnError(GalsaNia.Core.WebServices.WebError error)
		{
			Logger.Log("[Production]Error during getProductionSlots: " + error.message, LogLevel.Error);
		}

		void OnEntitiesAdded(EntitiesAddedMessage msg)
		{
			if (!IsInitialized)
			{
				return;
			}
		}

		void OnResearchFinished(ResearchFinishedMessage msg)
		{
			// Duplicate finish messages are ignored, so the popup appears once per research.
			if (!IsResearchFinished(msg.ResearchId))
			{
				_finishedResearches.Add(msg.ResearchId);

				// The name key is built from the id value, e.g. "research_r1_name".
				string researchName = Loca.Get(string.Format("research_{0}_name", msg.ResearchId.Value));
				NotificationConfig notificationConfig = new NotificationConfig(typeof(ResearchFinishedNotification), new NotificationButton(Loca.Get("alert_button_ok")), new ResearchFinishedNotificationData(){
					Title = Loca.Get("research_finished_title", "research", researchName),
					Content = Loca.Get("research_finished_content", "research", researchName),
					Icon = msg.ResearchId.Value
				});
				_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, notificationConfig));
			}
		}

		void OnUserReceived(UserDataReceivedMessage message)
		{
			// Takes the user data's list as it is, dropping any ids recorded before.
			_finishedResearches = message.UserData.FinishedResearch;
		}
	}
}

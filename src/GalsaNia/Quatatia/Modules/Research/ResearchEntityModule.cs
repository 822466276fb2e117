/*
 * Runs the research side of one building entity: it reads the building's research slots, tracks
 * the started slot that will finish soonest, and keeps the entity's pins in step with slot state.
 * The constructor subscribes to research-start messages and computes the first finishable slot.
 * UpdateSimulation then recomputes each slot's Ready flag from product stock, toggles the
 * missing-worker and finish pins, and on its first run may publish ingame info. Finish and pin
 * clicks both go through CommitPinAction, which executes FinishResearchCommand on the cached slot
 * and then recomputes the cache. Owner must be assigned before updates, clicks or research-start
 * messages arrive, since those paths dereference it.
 */
using GalsaNia.Assets.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Praying;

namespace GalsaNia.Quatatia.Modules.Research {
	using GalsaNia.Quatatia.Modules.Research.Scripts;

	public class ResearchEntityModule: IGameEntityModule, IDisposable, IPinActionHandler, ISimulationListener, IEntityClickedModule {

		[NonSerialized]
		private bool _disposed;

		/// <summary>
		/// Lazy cast over the building's research_slots; when that is null it is an empty list, so
		/// every lookup and aggregate below sees no slots.
		/// </summary>
		private IEnumerable<IResearchSlot> _researchSlots;
		/// <summary>
		/// Slot with the smallest remaining time among slots that have a CompletionTime, or null
		/// when none has one.
		/// </summary>
		private IResearchSlot _nextFinishableSlot;
		private IMessageBus _messageBus;
		private List<MessageSubscriptionToken> _messageTokens;
		private IProductManager _productManager;

		private BuildingDataProvider _buildingData;
		/// <summary>
		/// True until the first UpdateSimulation, which uses it to publish ingame info once.
		/// </summary>
		private bool _initIngameInfo;

		public ResearchEntityModule(IBatchManager executionBatchManager, IMessageBus messageBus, GameEntity entity) {

			_productManager = ServiceLocator.Instance.GetService<IProductManager>();

			_messageBus = messageBus;
			_messageTokens = new List<MessageSubscriptionToken>();
			_messageTokens.Add( _messageBus.Subscribe<ResearchStartedMessage>( OnResearchStarted ) );

			var buildingData = entity.GetModule<BuildingDataProvider>();
			_buildingData = buildingData;
			_researchSlots = buildingData.Data.research_slots != null
				? buildingData.Data.research_slots.Cast<IResearchSlot>()
				: new List<IResearchSlot>();

			RefreshNextFinishableSlot();

			_initIngameInfo = true;
		}

		public GameEntity Owner { get; set; }

		public Core.Game.Cell GetPinCell() {
			return Owner.Spatial.Cell;
		}

		public IResearchSlot NextFinishableSlot {
			get { return _nextFinishableSlot; }
		}

		/// <summary>
		/// The finish branch does nothing without a cached slot; otherwise it hides the finish pin,
		/// executes the command and recomputes the cache so it reflects the slot state after
		/// finishing.
		/// </summary>
		public void CommitPinAction( PinConfig pinConfig ) {
			var messageHeadline = string.Empty;
			var messageText = string.Empty;
            if (pinConfig.PinType == PinTemplate.PIN_FINISH.PinType) {
				if(_nextFinishableSlot == null) {
					return;
				}
				Owner.GetModule<SoundModule>().PlaySound("haemmern_sound");
				Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);

				var command = new FinishResearchCommand(_nextFinishableSlot, Owner);
				command.Execute();
				RefreshNextFinishableSlot();
			} else if (pinConfig.PinType == PinTemplate.NOTIFICATION_WORKER_MISSING.PinType) {
                _messageBus.Publish(new MissingWorkerMessage( this ));
			}

			if (messageHeadline != string.Empty && messageText != string.Empty)
				_messageBus.Publish<ShowPopupMessage>( new ShowTextMessage( this, messageText, messageHeadline ) );
		}

		/// <summary>
		/// Acts only when a slot with this id exists and its time has run out (remaining &lt;= 0).
		/// It replaces the cache with that slot, so a slot other than the soonest can be finished
		/// through the same path as a pin click.
		/// </summary>
		public void Finish( string slotId ) {
			var slot = _researchSlots.FirstOrDefault( s => s.Id == slotId );

			if( slot != null && slot.CompletionTime != null && slot.CompletionTime.GetRemainingSeconds() <= 0 ) {
				_nextFinishableSlot = slot;
				CommitPinAction( PinTemplate.PIN_FINISH );
			}
		}

		private void OnResearchStarted( ResearchStartedMessage msg ) {
			// Starts in other buildings are ignored by comparing the slot's building instance id
			// with this entity's park object id.
			if( msg.Slot.BuildingInstanceId == Owner.GetModule<ParkObjectDataProvider>().Id )
				RefreshNextFinishableSlot();
		}

		public void AdvanceSimulation( ParkState state ) {
		}

        public void UpdateSimulation() {
			// Destructing entities get no flag or pin updates.
			if (Owner.CurrentState == GameEntityState.Destructing) {
				return;
			}

			// update Ready flag
			foreach (VOResearchSlot slot in _researchSlots) {
				// A slot becomes not ready when any product source lacks stock, e.g. quantity 3
				// with 2 in inventory. Slots without research stay ready. Each slot must be a
				// VOResearchSlot for this foreach cast.
				var hasMissingProduct = false;

				// Decision if ready or not depends on missing ressource in inventory
				if (slot.Research != null) {
					foreach (var entry in slot.Research.ProductSources) {
						var count = _productManager.GetProductCount((string)entry.Product.Id);
						if (count < entry.Quantity) {
							hasMissingProduct = true;
						}
					}
				}

				slot.Ready = !hasMissingProduct;
			}

			// With no slot planned or started, the pin is hidden. If a started slot has no
			// completion time and no slot module has a worker walking, the missing-worker pin is
			// shown. Otherwise it is hidden only when no slot is planned-but-unstarted, so with a
			// planned slot the pin keeps its previous state.
			var allStopped = _researchSlots.All( s => !s.Planned && !s.Started );
			var anyPlanned = _researchSlots.Any( s => s.Planned && !s.Started );
			var anyStarted = _researchSlots.Any( s => s.Started && s.CompletionTime == null );

			if (allStopped) {
				HidePin("missing_worker_icon");
			} else if (anyStarted && !Owner.GetModules<ResearchSlotModule>().Any( e => e.IsWorkerWalking )) {	// slot has no products or workforce
				ShowPin("missing_worker_icon");
			} else if (!anyPlanned) {
				HidePin("missing_worker_icon");	
			}

			// The finish pin shows only while the cached slot's remaining time is zero or below.
			if (_nextFinishableSlot != null && _nextFinishableSlot.CompletionTime != null) {
				if (_nextFinishableSlot.CompletionTime.GetRemainingSeconds() <= 0) {
					Owner.GetModule<PinModule>().ShowPin(PinTemplate.PIN_FINISH);
				} else {
					Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);
				}
			} else {
				Owner.GetModule<PinModule>().HidePin(PinTemplate.PIN_FINISH);
			}

			if (_initIngameInfo) {
				IResearchSlot slot = _researchSlots.FirstOrDefault();
				// Only the first slot is checked; ingame info is published on the first update
				// only when that slot is planned or started.
				if (slot != null && (slot.Planned || slot.Started)) {
					_messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(ResearchIngameInfo), Owner));
				}
				_initIngameInfo = false;
			}
        }

		private void ShowPin( string pinIcon ) {
			var pinConfig = new PinConfig( pinIcon, PinBaseType.Info, Single.PositiveInfinity );
			pinConfig.PinBaseType = PinBaseType.NotificationMissingWorker;

			Owner.GetModule<PinModule>().ShowPin(pinConfig);
		}

		private void HidePin( string pinIcon ) {
			Owner.GetModule<PinModule>().HidePin( new PinConfig( pinIcon, PinBaseType.Info, Single.PositiveInfinity ) );
		}

		public void RefreshNextFinishableSlot() {
			_nextFinishableSlot = GetNextFinishableSlot();
		}

		private IResearchSlot GetNextFinishableSlot() {
			// Overdue slots sort first, e.g. remaining 30, -5 and 120 pick the -5 slot.
			var nextFinishableSlot = _researchSlots.Where(s => s.CompletionTime != null).OrderBy(slot => slot.CompletionTime.GetRemainingSeconds()).FirstOrDefault();
			return nextFinishableSlot;
		}

		public void Dispose() {
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool explicitCall ) {
			// The finalizer also calls this; the guard keeps tokens from being disposed twice.
			if( _disposed ) {
				return;
			}

			_messageTokens.ForEach( t => t.Dispose() );
			_messageTokens = new List<MessageSubscriptionToken>();

			_disposed = true;
		}

		~ResearchEntityModule() {
			Dispose( false );
		}



		/// <summary>
		/// Other parks always get false. In the own park this always returns true, checking in
		/// order: the first slot being planned or started opens research ingame info unless it is
		/// already visible; otherwise praying info; otherwise the research window.
		/// </summary>
		public bool EntityClicked(bool ownPark) {

			if (ownPark) {
				IResearchSlot slot = _researchSlots.FirstOrDefault();
				if (slot != null && (slot.Planned || slot.Started)) {
					if (!IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ResearchIngameInfo), Owner)) {
						_messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(ResearchIngameInfo), Owner, true));
					}

					return true;
				} else {
					PrayingEntityModule prayModule = Owner.GetModule<PrayingEntityModule>();
					if (prayModule.IsPraying) {
						_messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(PrayingIngameInfo), Owner, true));
						return true;
					} else {
						_messageBus.Publish(new Navigate(this, typeof(ResearchWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
						                                 new ResearchWindowAction(_buildingData, ResearchWindowState.Research), true));

						return true;
					}
				}

			}

			return false;
		}

		public bool AvoidContextMenuWhenHandled {
			get { return true; }
		}

		public Type ContextMenu {
			get { throw new NotSupportedException(); }
		}
	}
}

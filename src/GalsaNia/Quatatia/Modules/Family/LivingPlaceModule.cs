/*
 * Gives a building entity its family behaviour. It takes in adult employees, tracks a pregnancy
 * countdown kept in the building's family info, and drives the birth flow. On the owning instance
 * only, UpdateSimulation shows the finish pin when the countdown is over and hides it while it
 * runs. It also starts the ingame info and opens the naming popup, whose buttons lead into a paid
 * name shuffle or a confirmation, and clicking the pin runs the birth command. Time skips shorten
 * the countdown and add baby skill points, and workers are routed to the nearest free cell
 * bordering the building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Family;
using GalsaNia.Assets.Quatatia.Modules.Family.Payment;
using GalsaNia.Assets.Quatatia.Modules.Family.Scripts;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Family.Scripts;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards.TimeSkip;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Family
{
	/// <summary>
	/// LivingPlaceModule.cs
	/// The module that accepts adult dudes of a GameEntity
	/// </summary>
	public class LivingPlaceModule : IWorkerAssignmentModule, IDisposable, ITimeProvider, IPinActionHandler, ISimulationListener , ITimeSkipable, IGameEntityModule
	{
		/// <summary>
		/// Pin type id that CommitPinAction compares against to recognise a click on the finish
		/// pin.
		/// </summary>
		private const string PIN_FINISH = "finish_baby";

		/// <summary>
		/// The finish pin has infinite duration; UpdateSimulation shows it once the remaining
		/// seconds reach zero and hides it while time remains.
		/// </summary>
		private readonly PinConfig _finishPinConfig = new PinConfig(PIN_FINISH, PinBaseType.Info, Mathf.Infinity) { IconName = "icon_finish", ClickSound = "baby_born" };
		private PathNetwork _pathNetwork;

		/// <summary>
		/// Set while a countdown is running: created on the first update with time left, ended once
		/// the remaining time drops below zero, by a purchase confirmation, or on Dispose.
		/// </summary>
		private TimeStateProvider _timeText;
		/// <summary>
		/// Cached from the building data at construction; all pregnancy reads and writes in this
		/// class, except CouldAccept, go through this reference.
		/// </summary>
		private VOFamilyInfo _familyInfo;

		private bool _disposed;

		private IMessageBus _messageBus;
		private IPaymentManager _paymentManager;
		/// <summary>
		/// Holds the most recent naming popup config; each BirthBabyPopup call replaces it.
		/// </summary>
		private NotificationConfig _birthBabyConf;

		/// <summary>
		/// Main Constructor
		/// </summary>
		/// <param name="building">Building.</param>
		public LivingPlaceModule(BuildingDataProvider building, PathNetwork pathNetwork, IMessageBus messageBus)
		{
			_familyInfo = building.Data.FamilyInfo;
			_messageBus = messageBus;
			this.Building = building;
			_pathNetwork = pathNetwork;
			// Payment manager is resolved once here and used for the name shuffle purchase.
			_paymentManager = ServiceLocator.Instance.GetService<global::GalsaNia.Quatatia.Payment.IPaymentManager>();
		}

		/// <summary>
		/// Gets the building data.
		/// </summary>
		/// <value>The building data.</value>
		public BuildingDataProvider Building
		{
			get;
			private set;
		}

		public GameEntity Owner { get; set; }

		/// <summary>
		/// Gets the type of the result.
		/// </summary>
		/// <value>The type of the result.</value>
		public WorkingPlaceResultType ResultType
		{
			// A living place yields no work result.
			get { return WorkingPlaceResultType.None; }
		}

		/// <summary>
		/// Gets the completion time of pregnancy
		/// </summary>
		/// <value>The completion time</value>
		public EpochTime CompletionTime
		{
			get { return _familyInfo.BabyCompletionTime; }
		}



		/// <summary>
		/// Commits the pin action - do baby birth
		/// </summary>
		/// <param name="pinConfig">Pin config.</param>
		public void CommitPinAction(PinConfig pinConfig)
		{
			// Any other pin type is ignored.
			if (pinConfig.PinType == PIN_FINISH)
			{
				// The birth happens at the cell the owner currently occupies.
				BirthBabyCommand command = new BirthBabyCommand(_familyInfo, Owner.Spatial.Cell, Owner);
				command.Execute();
			}
		}

		/// <summary>
		/// Progresses the simulation. Shows a the finished pin if we are done and an info text
		/// </summary>
		public void UpdateSimulation()
		{
			IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			// Only the owning instance drives pins and popups; any other instance leaves before
			// touching them.
			if (instanceManager.IsOwn == false)
			{
				return;
			}
			// Nothing happens without family info, an active completion time and a pin module on
			// the owner.
			if (_familyInfo != null && _familyInfo.BabyCompletionTime != null && Owner.HasModule(typeof(PinModule)))
			{
				PinModule pinModule = Owner.GetModule<PinModule>();
				if (this.CompletionTime.GetRemainingSeconds() <= 0)
				{
					// The naming popup is republished while the time is up and no name id has been
					// chosen yet.
					if (_familyInfo.BabyNameId == null)
					{
						BirthBabyPopup();
					}
					pinModule.ShowPin(this._finishPinConfig);

				}
				else
				{
					pinModule.HidePin(this._finishPinConfig);
				}

				// The first update with time left sets up the countdown. With 120 seconds
				// remaining and no provider yet, it creates the provider, shows the ingame info
				// and opens the naming popup.
				if (this._timeText == null && this.CompletionTime.GetRemainingSeconds() > 0)
				{
					_timeText = new TimeStateProvider(this);
					if (_familyInfo.BabyCompletionTime != null)
					{
						_messageBus.Publish(new ShowIngameInfoMessage(this, typeof(LivingPlaceIngameInfo), Owner));
					}
					if (_familyInfo.BabyNameId == null)
					{
						BirthBabyPopup();
					}
				}
				// Easiest way to see when completion is unsettled
				if (_timeText != null && this.CompletionTime.GetRemainingSeconds() < 0)
				{
					_timeText.End();
					_timeText = null;
				}
			}
		}

		private void BirthBabyPopup()
		{
			NotificationButton[] buttons = new NotificationButton[]
			{
				new NotificationButton(Loca.Get("alert_shuffle_name"), OnShuffleName),
				new NotificationButton(Loca.Get("alert_button_ok"), OnConfirm)
			};
			// The popup data receives the current time provider, which is null once the countdown
			// has ended.
			BirthBabyNotificationData data = new BirthBabyNotificationData(_familyInfo, _timeText, Owner);
			_birthBabyConf = new NotificationConfig(typeof(BirthBabyNotification), buttons, data);
			_messageBus.Publish(new ShowPopupMessage(this, _birthBabyConf));
		}

		private void OnConfirm(INotification notification)
		{
			// Confirming hands the family info to ConfirmBirthBabyCommand.
			global::GalsaNia.Assets.Quatatia.Modules.Family.ConfirmBirthBabyCommand command = new global::GalsaNia.Assets.Quatatia.Modules.Family.ConfirmBirthBabyCommand(_familyInfo);
			command.Execute();
		}
		private void OnGrowWonder(INotification notification)
		{
			bool excecuted = false;
			FinishBabyBirthRequest finishBabyBirthRequest = new FinishBabyBirthRequest(_paymentManager.GetBuyOption("buy_baby_growth"), this._familyInfo);
			finishBabyBirthRequest.ShowConfirmationPopup(
				Loca.Get("popup_accelerate_title"),
				Loca.Get("popup_accelerate_baby_content"),
				n =>
				{
					_paymentManager.ExecuteRequest(finishBabyBirthRequest);
					this._timeText.End();
					this._timeText = null;
					BirthBabyCommand command = new BirthBabyCommand(_familyInfo, Owner.Spatial.Cell, Owner);
					command.Execute();
					excecuted = true;
				},
				null,
				n =>
				{
					if (excecuted == false)
					{
						BirthBabyPopup();
					}
				});
		}
		private void OnShuffleName(INotification notification)
		{
			// Relies on the notification being a BirthBabyNotification whose data is
			// BirthBabyNotificationData.
			BirthBabyNotification c = notification as BirthBabyNotification;
			BirthBabyNotificationData notificationData = c.GetData() as BirthBabyNotificationData;
			ShuffleNameRequest shuffleNameRequest = new ShuffleNameRequest(_paymentManager.GetBuyOption("buy_name"));
			// The confirm callback pays and shuffles, and the closing callback republishes the
			// naming popup so the name can be seen and confirmed again.
			shuffleNameRequest.ShowConfirmationPopup(
				Loca.Get("birth_shuffle_name_title"),
				Loca.Get("birth_shuffle_name_content"),
				n =>
				{
					_paymentManager.ExecuteRequest(shuffleNameRequest);
					// The new name is picked for the baby's stored gender.
					notificationData.ShuffleName(notificationData.FamilyInfo.BabyGender);
				},
				null,
				n => BirthBabyPopup());
		}

		/// <summary>
		/// Advances the simulation.
		/// </summary>
		/// <param name="state">State.</param>
		public void AdvanceSimulation(ParkState state)
		{
		}

		/// <summary>
		/// Handles the fact that dudes stand around. not
		/// </summary>
		/// <value>The allowed path groups.</value>
		public PathNetwork.PathGroups AllowedPathGroups
		{
			get { return PathNetwork.PathGroups.UnassignedDudes; }
		}

		/// <summary>
		/// Gets the working cell.
		/// </summary>
		/// <returns>The working cell.</returns>
		/// <param name="start">Start.</param>
		public Cell GetWorkingCell(Cell start)
		{
			// Starts from a large sentinel; if no bordering cell qualifies, the method returns
			// null.
			int shortestDistance = 99999;
			Cell workingCell = null;
			foreach (var borderingCell in Owner.Spatial.OccupiedCells.GetBorderingCells())
			{
				// Cells with negative coordinates are skipped.
				if (borderingCell.X < 0 || borderingCell.Y < 0)
				{
					continue;
				}
				// A blocked bordering cell is replaced by the path network's next free cell, and
				// that cell's distance is measured instead.
				if (_pathNetwork.IsCellBlocked(borderingCell, this.AllowedPathGroups))
				{
					Cell tmpTargetCell = _pathNetwork.GetNextFreeCell(borderingCell, this.AllowedPathGroups);
					int distance = EstimateDistance(start, tmpTargetCell);
					// The strict comparison means ties keep the first cell found in enumeration
					// order.
					if (distance < shortestDistance)
					{
						shortestDistance = distance;
						workingCell = tmpTargetCell;
					}
				}
				else
				{
					int distance = EstimateDistance(start, borderingCell);
					if (distance < shortestDistance)
					{
						shortestDistance = distance;
						workingCell = borderingCell;
					}
				}
			}

			return workingCell;
		}

		private int EstimateDistance(Cell start, Cell target)
		{
			// Manhattan distance, e.g. start (2,3) and target (5,1) give 3 + 2 = 5.
			int x = Math.Abs(start.X - target.X);
			int y = Math.Abs(start.Y - target.Y);
			return x + y;
		}

		/// <summary>
		/// Assign the specified employee to the place.
		/// </summary>
		/// <param name="employee">Employee.</param>
		public void Assign(EmployeeDataProvider employee)
		{
			HasJobResultType resultType = CouldAccept(employee);

			// Anything other than Accept leaves the employee unassigned without feedback.
			if (resultType == HasJobResultType.Accept)
			{
				AssignToLivingPlaceCommand command = new AssignToLivingPlaceCommand(employee, Building);
				command.Execute();

			}
		}

		/// <summary>
		/// Could the employee work at this place?
		/// </summary>
		/// <returns>true if the employee is allowed to work there.</returns>
		/// <param name="employee">Employee.</param>
		public HasJobResultType CouldAccept(EmployeeDataProvider employee)
		{
			// Any existing family member makes the place Occupied, so it takes an employee only
			// while its family list is empty; this reads Building.Data rather than the cached
			// info.
			if (Building.Data.FamilyInfo != null && Building.Data.FamilyInfo.Employees.Count > 0)
			{
				return LivingPlaceJobResultType.Occupied;
			}

			// 3 is the LifePhase of adults
			if (employee.Data.LifePhase < 3)
			{
				return HasJobResultType.WrongLifePhase;
			}

			return HasJobResultType.Accept;
		}

		/// <summary>
		/// Visualizes the cause. not used
		/// </summary>
		/// <param name="cause">Cause.</param>
		/// <param name="employee">Employee.</param>
		public void VisualizeCause(HasJobResultType cause, EmployeeDataProvider employee)
		{
		}

		/// <summary>
		/// Gets jobs the button config. Not used here.
		/// </summary>
		public ContextMenuButtonConfig GetJobButtonConfig()
		{
			throw new NotSupportedException();
		}


		/// <summary>
		/// Gets the icons. Not used here
		/// </summary>
		/// <returns>The icons.</returns>
		/// <param name="employee">Employee.</param>
		public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
		{
			// The same single icon is returned whatever employee is passed.
			return new[] { "construction_grass_hut" };
		}

		/// <summary>
		/// Determines whether this instance is empty.
		/// </summary>
		/// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
		public bool IsEmpty()
		{
			// Expects family info to be present.
			return _familyInfo.Employees.Count == 0;
		}

		/// <summary>
		/// Gets all adults in the living place. Used to determine how enterable it is
		/// </summary>
		/// <returns>The in living place.</returns>
		public IEnumerable<GameEntity> AdultsInLivingPlace()
		{
			IEntityManager entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
			// The query is lazy: it filters employees with life phase 3 or more whose ids are in
			// the family list, evaluated when enumerated.
			var adultsInLivingPlace = entityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Where(e => e.GetModule<EmployeeDataProvider>().Data.LifePhase >= 3)
				.Where(e => _familyInfo.Employees.Contains(e.GetModule<EmployeeDataProvider>().Data.Id));
			return adultsInLivingPlace;
		}
		#region IDisposible implementation

		~LivingPlaceModule()
		{
			// The finalizer passes false, so the time provider is not ended from the finalizer
			// thread.
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			// After an explicit dispose the finalizer is no longer needed.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool explicitCall)
		{
			// Repeated calls return early, so the time provider is ended at most once.
			if (_disposed)
			{
				return;
			}

			if (explicitCall)
			{
				if (_timeText != null)
				{
					_timeText.End();
					_timeText = null;
				}
			}

			_disposed = true;
		}

		#endregion


		#region IWorkingOption implementation


		public IEnumerable<IWorkingOption> GetWorkingOptions()
		{
			// Returns null, not an empty sequence, so callers must check.
			return null;
		}


		public WorkingOptionButtonConfig GetOptionButtonConfig(IWorkingOption option)
		{
			return null;
		}


		public void RegisterWalkingWorker(EmployeeDataProvider employee)
		{
		}


		public void DeRegisterWalkingWorker(EmployeeDataProvider employee)
		{
		}


		public bool IsWorkerWalking
		{
			get { return false; }
		}

		#endregion

		#region ITimeSkipable
		public IEnumerable<TimeSkipType> ValidTimeSkipTypes
		{
			get
			{
				// A new list holding only BabyBirth is built on every read.
				List<TimeSkipType> TimeSkipTypes = new List<TimeSkipType>();
				TimeSkipTypes.Add(TimeSkipType.BabyBirth);
				return TimeSkipTypes;
			}
		}

		public bool TimeSkipUsable()
		{
			// Skipping is offered only while a countdown is running.
			return this._familyInfo.BabyCompletionTime != null && this._familyInfo.BabyCompletionTime.GetRemainingSeconds() > 0L;
		}

		public void ApplyTimeSkip(float relativeSkipTime, int babySkillPoints)
		{
			if (CompletionTime != null && this.CompletionTime.GetRemainingSeconds() > 0L)
			{
				// The remaining time is scaled by relativeSkipTime. With 1000 seconds left and
				// 0.25, timePassed is 750, the completion moves 750 seconds earlier and 250
				// seconds remain.
				long timePassed = (long)(this.CompletionTime.GetRemainingSeconds() * (1 - relativeSkipTime));
				this.CompletionTime.TweenTo(new EpochTime(this.CompletionTime.ToLong() - timePassed));
				// Skill points are added only when a skip is actually applied.
				this._familyInfo.BabySkillPoints += (ulong)babySkillPoints;
			}
		}

		public void ShowTimeSkipEffect()
		{
			// The flower rain is placed at the owner's prefab position with a 6.5 upward offset,
			// which requires the renderer to be a MeshRenderModule.
			Effects.Interfaces.IVisualEffect flowerRainEffect = new ParticleVisualEffect(((MeshRenderModule)this.Owner.Renderer).PrefabInstance.gameObject.transform.position, new Vector3(0, 6.5f, 0), "FlowerRainEffect");
			EffectMessage effectMessage = new EffectMessage(this, flowerRainEffect);

			// The effect is published on the message bus rather than spawned here.
			this._messageBus.Publish(effectMessage);

		}
		#endregion
	}
}

/*
 * Manages the employees of a single working place: it decides whether an employee may be assigned,
 * and it applies an assignment's side effects on work time, food and the working option. When an
 * employee is refused, it shows the refusal as pins, popups or animations. Assign runs CouldAccept
 * first, then either executes an assignment command or premium payment request, or passes the
 * refusal to VisualizeCause. Register and Deregister keep _assignedEmployees, the shared work
 * bonus and WorkingPlaceData in step. A separate walking list drives the place's IsWorkerWalking
 * flag. GetWorkingCell picks the cell an employee should walk to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Animals.Collect;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Lifespan;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class WorkingPlaceAssignmentModule : IWorkerAssignmentModule, IPinActionHandler, IGameEntityModule
	{
		/// <summary>
		/// Set each time VisualizeCause shows a missing-tool pin, and read by CommitPinAction to
		/// decide whether a tapped pin opens the missing-tool notification.
		/// </summary>
		private PinConfig _missingToolPinConfig;

		public static string PIN_TOOL_MISSING = "speech_bubble_tool_missing";

		private IWorkingPlace _workingPlace;
		private IJobProvider _jobProvider;
		private List<EmployeeDataProvider> _assignedEmployees;
		private List<EmployeeDataProvider> _walkingEmployees;
		private PathNetwork _pathNetwork;
		private IMessageBus _messageBus;
		private IFoodManager _foodManager;
		private IPaymentManager _payment;

		public GameEntity Owner { get; set; }

		public WorkingPlaceAssignmentModule(IWorkingPlace workingPlace, IJobProvider jobProvider,
			PathNetwork pathNetwork, string workerActivity, IMessageBus messageBus, IFoodManager foodManager)
		{
			_workingPlace = workingPlace;
			_jobProvider = jobProvider;
			_assignedEmployees = new List<EmployeeDataProvider>();
			_walkingEmployees = new List<EmployeeDataProvider>();
			_pathNetwork = pathNetwork;
			WorkerActivity = workerActivity;
			_messageBus = messageBus;
			_foodManager = foodManager;
			// The payment manager is fetched from the service locator here, so it must be
			// registered before any module is built.
			_payment = ServiceLocator.Instance.GetService<IPaymentManager>();
		}

		public WorkingPlaceType WorkingPlaceType
		{
			get { return _workingPlace.WorkingPlaceType; }
		}

		public string WorkingPlaceId
		{
			get { return _workingPlace.WorkingPlaceId; }
		}

		public IEnumerable<EmployeeDataProvider> CurrentAssignedEmployees
		{
			// Returns a copy, so callers can enumerate it while employees are registered or
			// deregistered without the list changing under them.
			get { return _assignedEmployees.ToArray(); }
		}

		public IWorkingPlace WorkingPlace
		{
			get { return _workingPlace; }
		}

		public WorkingPlaceResultType ResultType
		{
			get { return _workingPlace.ResultType; }
		}

		public string WorkerActivity { get; private set; }

		public bool HasWalkingEmployees
		{
			get { return _walkingEmployees.Any(); }
		}

		/// <summary>
		/// IsWorkerWalking mirrors whether the walking list is non-empty; Remove drops one entry
		/// per call, so a worker added twice needs two deregistrations.
		/// </summary>
		public void RegisterWalkingWorker(EmployeeDataProvider employee)
		{
			_walkingEmployees.Add(employee);
			_workingPlace.IsWorkerWalking = true;
		}

		public void DeRegisterWalkingWorker(EmployeeDataProvider employee)
		{
			_walkingEmployees.Remove(employee);

			_workingPlace.IsWorkerWalking = _walkingEmployees.Count > 0;
		}

		/// <summary>
		/// With update false, only the list changes, skipping option, work time and food side
		/// effects.
		/// </summary>
		public void RegisterEmployee(EmployeeDataProvider employee, bool update = true)
		{
			_assignedEmployees.Add(employee);

			if (update)
			{
				// Only the first employee's selected option becomes the place's working option;
				// later employees do not overwrite it.
				if (_assignedEmployees.Count == 1)
				{
					_workingPlace.WorkingPlaceData.WorkingOption = employee.SelectedOption != null ? (int?) employee.SelectedOption.Option : null;
				}

				// The bonus is the sum over all assigned employees, so the work time is recomputed
				// from scratch on every registration.
				float workBonus = CalcWorkBonus();
				_workingPlace.UpdateWorkTime(workBonus);

				if(WorkingPlace.GetNeededFood() > 0) {
					AssignmentFoodUpdate update2 = new AssignmentFoodUpdate();
					// Food is charged once per registered employee; for example, with 10 current
					// food and 3 needed, the store drops to 7 and "-3" scrolls over the entity's
					// center cell.
					update2.CurrentFood = this._foodManager.CurrentFood - WorkingPlace.GetNeededFood();
					this._foodManager.UpdateFood(update2);

					_messageBus.Publish(new ShowScrollingMessageMessage(this, "-" + WorkingPlace.GetNeededFood(), Color.red, 
						Owner.Spatial.CenterCell, new Vector2(), IconUtils.GetIcon("icon_food_needed")));
				}
			}
		}

		public void DeregisterEmployee(EmployeeDataProvider employee)
		{
			_assignedEmployees.Remove(employee);

			// Work time is only recomputed while the job still has time remaining; a finished job
			// keeps its completion time.
			if(_workingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0) {
				float workBonus = CalcWorkBonus();
				_workingPlace.UpdateWorkTime(workBonus);
			}

			if (_assignedEmployees.Count == 0)
			{
				_workingPlace.WorkingPlaceData.WorkingOption = null;
			}

			IEntityManager entityManager = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
			IEnumerable<GameEntity> buildings = entityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);

			// If any finished building has a gathering place with room, the method returns here
			// and the employee is not sent away.
			foreach (GameEntity building in buildings)
			{
				GatheringPlaceModule gatheringPlaceModule = building.GetModule<GatheringPlaceModule>();

				if (gatheringPlaceModule != null)
				{
					if (gatheringPlaceModule.HasPlace() &&
					    building.CurrentState != GameEntityState.CONSTRUCTION)
					{
						return;
					}
				}
			}

			EmployeeBehaviour employeeBehaviour = employee.Owner.GetModule<AgentModule>().GetBehaviour<EmployeeBehaviour>();
			// Otherwise the employee walks to a random border cell of this entity, using the path
			// group for unassigned workers.
			Cell targetCell = Owner.Spatial.OccupiedCells.GetBorderCells().GetRandomCell(Bootstrap.Instance.Random);
			employeeBehaviour.MoveTo(employee.Owner.Spatial.Cell, targetCell, PathNetwork.PathGroups.UnassignedDudes);
		}

		public void InitializeSlaveAnimations()
		{
			AutoAnimationController controller = null;

			// When several employees have an agent module, the controller of the last one in the
			// list is used.
			foreach (EmployeeDataProvider employee in _assignedEmployees)
			{
				if (employee.Owner.HasModule<AgentModule>())
				{
					controller = employee.Owner.GetModule<AgentModule>().Controller.GetAutoAnimationController();
				}
			}

			if (controller != null)
			{
				_workingPlace.InitializeSlaveAnimationController(controller);
			}
		}

		public void PlayWorkingEffect()
		{
			_workingPlace.PlayStateEffect();
		}

		protected virtual float CalcWorkBonus()
		{
			return _assignedEmployees.Sum(e => e.Data.GetWorkBonus());
		}

		/// <summary>
		/// Hunting targets return the cell next to the animal nearest to start. Other places scan
		/// their border cells, using inner border cells for material suppliers. An unblocked cell
		/// with the smallest Manhattan distance wins, and the free cell found beside a blocked one
		/// is only a fallback. The result is null if no cell qualifies.
		/// </summary>
		public Cell GetWorkingCell(Cell start)
		{
			if (WorkingPlace is HuntingTarget)
			{
				return ((WorkingPlace as HuntingTarget).Owner.Spatial.Cell)
					.GetNearestSurroundingCell(start: start);
			}

			// 99999 is the starting best distance, so only cells closer than this can be chosen;
			// with strict comparisons, the first of several equally near cells is kept.
			int distance = 99999;
			int distanceInterruptedPath = 99999;

			Cell nextFreeCell = null;
			Cell targetCell = null;

			CellSet cells;
			if(WorkingPlace is Park.MaterialSupplier.MaterialSupplierDataProvider) {
				cells = Owner.Spatial.OccupiedCells.GetInnerBorderCells();
			} else {
				cells = Owner.Spatial.OccupiedCells.GetBorderCells();
			}
			
			
			foreach (Cell cell in cells)
			{
				// Cells with negative coordinates are skipped.
				if (cell.X < 0 || cell.Y < 0)
				{
					continue;
				}

				if (_pathNetwork.IsCellBlocked(cell, WorkingPlace.AllowedPathGroups))
				{
					Cell nextCell = _pathNetwork.GetNextFreeCell(cell, WorkingPlace.AllowedPathGroups);

					int tmpDistance = EstimateDistance(start, nextCell);

					if (tmpDistance < distanceInterruptedPath)
					{
						distanceInterruptedPath = tmpDistance;
						nextFreeCell = nextCell;
					}
				}
				else
				{
					int tmpDistance = EstimateDistance(start, cell);

					if (tmpDistance < distance)
					{
						distance = tmpDistance;
						targetCell = cell;
					}
				}
			}

			return targetCell ?? nextFreeCell;
		}

		/// <summary>
		/// Manhattan distance: from (2,3) to (5,1) gives 3 + 2 = 5.
		/// </summary>
		private int EstimateDistance(Cell start, Cell target)
		{
			int x = Math.Abs(start.X - target.X);
			int y = Math.Abs(start.Y - target.Y);

			return x + y;
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure is returned: death, worker limit, a
		/// job-provider refusal, life phase, tools, food. If all pass, the job provider's answer is
		/// returned, or None when there is no provider.
		/// </summary>
		public HasJobResultType CouldAccept(EmployeeDataProvider employee)
		{
			if (employee.Owner.GetModule<EmployeeDeathModule>().CheckDeath(false))
			{
				return HasJobResultType.EmployeeDead;
			}

			if (_assignedEmployees.Count >= _workingPlace.MaxWorkers)
			{
				return HasJobResultType.TooManyWorkers;
			}

			if (_jobProvider != null)
			{
				HasJobResultType hasJob = _jobProvider.HasJob(employee.Data.GetActivityTypes());

				// None and Accept fall through here, so the template checks still run before the
				// provider's answer is returned.
				if (hasJob != HasJobResultType.None && hasJob != HasJobResultType.Accept)
				{
					return hasJob;
				}
			}

			if (this._workingPlace.WorkingPlaceTemplate != null)
			{
				if (this._workingPlace.WorkingPlaceTemplate.ValidLifePhases != null && !this._workingPlace.WorkingPlaceTemplate.ValidLifePhases.Contains(employee.Data.LifePhase))
				{
					return HasJobResultType.WrongLifePhase;
				}				
				
				// Collect templates are checked with IsMetCompletely, and all other templates with
				// IsMet, against the employee's activity types.
				if (!(this._workingPlace.WorkingPlaceTemplate is VOCollectInfo) ? !this._workingPlace.WorkingPlaceTemplate.ActivityTypes.IsMet(employee.Data.GetActivityTypes()) : !this._workingPlace.WorkingPlaceTemplate.ActivityTypes.IsMetCompletely(employee.Data.GetActivityTypes()))
				{
					return HasJobResultType.MissingTool;
				}					

				if (this.WorkingPlace.GetNeededFood() > this._foodManager.CurrentFood)
				{
					return HasJobResultType.WorkersFoodNeeded;
				}
			}

			if (_jobProvider != null)
			{
				return _jobProvider.HasJob(employee.Data.GetActivityTypes());
			}

			return HasJobResultType.None;
		}

		public void VisualizeCause(HasJobResultType cause, EmployeeDataProvider employee)
		{
			// If the job provider handles the visualization itself, nothing more is shown here.
			if (_jobProvider != null && _jobProvider.VisualizeCause(cause, employee.Owner, _messageBus))
			{
				return;
			}

			// Pins go on this entity when it has a pin module, otherwise on the employee.
			PinModule pinModule = Owner.GetModule<PinModule>();

			if (pinModule == null)
			{
				pinModule = employee.Owner.GetModule<PinModule>();
			}

			if (cause == HasJobResultType.MissingTool)
			{
				IEnumerable<ActivityType> missingActivityTypes = WorkingPlace.WorkingPlaceTemplate.ActivityTypes;

				IEquipmentManager equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager>();

				IEnumerable<IEquipmentTemplate> missingEquipment = equipmentManager.GetEquipmentForActivityTypes(missingActivityTypes);

				int evoLevel = ServiceLocator.Instance.GetService<IEvoLevelProvider>().EvoLevel.Level;

				bool pinShown = false;

				// count starts at the number of matching equipment templates and falls by one per
				// pin shown, so each pin gets a different Depth.
				int count = missingEquipment.Count();

				int minEvoLevel = Int32.MaxValue;

				foreach (IEquipmentTemplate equipmentTemplate in missingEquipment)
				{
					// Equipment unlocked at the current evo level is shown as a pin. For locked
					// equipment, the lowest required level is kept for the popup below.
					if (evoLevel >= equipmentTemplate.ProductTemplate.EvoLevel)
					{
						_missingToolPinConfig = new PinConfig(PIN_TOOL_MISSING, PinBaseType.Speech, 3.0f);
						_missingToolPinConfig.IconName = equipmentTemplate.ProductTemplate.Skin;
						_missingToolPinConfig.Depth = count;
						pinModule.ShowPin(_missingToolPinConfig);

						count--;
						pinShown = true;

					}
					else if (equipmentTemplate.ProductTemplate.EvoLevel < minEvoLevel)
					{
						minEvoLevel = equipmentTemplate.ProductTemplate.EvoLevel;
					}
				}

				if (!pinShown)
				{
					// Int32.MaxValue means no locked equipment was found either, so the popup
					// cannot name a level.
					if (minEvoLevel == Int32.MaxValue)
					{
						_messageBus.Publish<ShowPopupMessage>(
							new ShowTextMessage(this, Loca.Get("popup_higher_evo_level_required_unknown_evo_level"),
								Loca.Get("popup_higher_evo_level_required_title"), "error"));
					}
					else
					{
						_messageBus.Publish<ShowPopupMessage>(
							new ShowTextMessage(this, Loca.Get("popup_higher_evo_level_required_content", "level", minEvoLevel.ToString()),
								Loca.Get("popup_higher_evo_level_required_title"), "error"));
					}
				}
				
				employee.Owner.GetModule<AgentModule>().InterruptedCurrentJob(new PriorityAnimationJob("idle_PlayerOrder_Var02_Wink", Camera.main));
			}
			else if (cause == HasJobResultType.TooManyWorkers)
			{
				_messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("employee_assignment_overflow_scrolling_message"), Color.red, 
					Owner.Spatial.CenterCell, new Vector2(), null));
				employee.Owner.GetModule<AgentModule>().InterruptedCurrentJob(new PriorityAnimationJob("idle_PlayerOrder_Var02_Wink", Camera.main));
			}
			else if (cause == HasJobResultType.WrongLifePhase)
			{
					// Only these three life phases get a pin; other phases only get the animation
					// below.
					if(employee.Data.LifePhase == (uint)LifePhaseId.CHILD) {
						pinModule.ShowPin(new PinConfig("icon_wrong_life_phase", PinBaseType.Speech, 3f));
						employee.Owner.GetModule<PinModule>().ShowPin(new PinConfig("icon_wrong_life_phase", PinBaseType.Speech, 3f));
					}

					if(employee.Data.LifePhase == (uint)LifePhaseId.ADULT2) {
						pinModule.ShowPin(new PinConfig("icon_wrong_life_phase_too_old", PinBaseType.Speech, 3f));
						employee.Owner.GetModule<PinModule>().ShowPin(new PinConfig("icon_wrong_life_phase_too_old", PinBaseType.Speech, 3f));
					}

					if(employee.Data.LifePhase == (uint)LifePhaseId.SENIOR) {
						pinModule.ShowPin(new PinConfig("icon_wrong_life_phase_too_old", PinBaseType.Speech, 3f));
						employee.Owner.GetModule<PinModule>().ShowPin(new PinConfig("icon_wrong_life_phase_too_old", PinBaseType.Speech, 3f));
					}

				employee.Owner.GetModule<AgentModule>().InterruptedCurrentJob(new PriorityAnimationJob("idle_PlayerOrder_Var02_Wink", Camera.main));
			}
			else if (cause == HasJobResultType.WorkersFoodNeeded)
			{
				pinModule.ShowPin(new PinConfig("icon_food_needed", PinBaseType.Speech, 3f));
				employee.Owner.GetModule<PinModule>().ShowPin(new PinConfig("icon_food_needed", PinBaseType.Speech, 3f));
				employee.Owner.GetModule<AgentModule>().InterruptedCurrentJob(new PriorityAnimationJob("hungry", Camera.main));
			}
			else if (cause == HasJobResultType.EmployeeDead)
			{
				_messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("employee_too_old"), Color.red, 
					Owner.Spatial.CenterCell, new Vector2(), null));
			}
		}

		public PathNetwork.PathGroups AllowedPathGroups
		{
			get { return _workingPlace.AllowedPathGroups; }
		}

		public void Assign(EmployeeDataProvider employee)
		{
			HasJobResultType hasJob = CouldAccept(employee);

			// Both Accept and None allow assignment.
			if (hasJob == HasJobResultType.Accept || hasJob == HasJobResultType.None)
			{
				if (employee.SelectedOption != null && employee.SelectedOption.Premuim > 0)
				{
					// The price key is built from the option number, e.g. option 2 gives
					// "working_option_2_premium".
					IPrice workingOption = _payment.GetBuyOption("working_option_" + employee.SelectedOption.Option + "_premium");
					_payment.ExecuteRequest(new PremiumWorkingOptionRequest(this, employee, workingOption));
				}
				else {
					if(this.WorkingPlace.WorkingPlaceTemplate != null) {
						// Assignment proceeds when no completion time is set, when time remains,
						// or always for animal hunts.
						if(this.WorkingPlace.WorkingPlaceData.CompletionTime == null || this.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0 || this.WorkingPlace.WorkingPlaceType == WorkingPlaceType.ANIMAL_HUNT) {
							AssignEmployeeCommand assignEmployeeCommand = new AssignEmployeeCommand(this, employee);
							assignEmployeeCommand.Execute();
							_workingPlace.PlayStateEffect();
						}
					}
				}
			}
			else
			{
				VisualizeCause(hasJob, employee);
			}
		}

		public ContextMenuButtonConfig GetJobButtonConfig()
		{
			return _workingPlace.GetJobButtonConfig();
		}

		public IEnumerable<string> GetIcons(EmployeeDataProvider employee)
		{
			return _workingPlace.GetIcons(employee);
		}
		public IEnumerable<IWorkingOption> GetWorkingOptions()
		{
			return _workingPlace.GetWorkingOptions();
		}

		public WorkingOptionButtonConfig GetOptionButtonConfig(IWorkingOption option)
		{
			// The icon name is built from the option number and the label from its duration.
			return new WorkingOptionButtonConfig
			{
				ResultFactor = option.ResultFactor,
				Icon = "icon_working_option_" + option.Option,
				Label = DateUtils.timeSpanString(option.Duration)
			};
		}

		public void CommitPinAction(PinConfig pin)
		{
			// Only the pin base type is compared, so any tapped pin with the same base type as the
			// last missing-tool pin opens the notification.
			if (_missingToolPinConfig != null && _missingToolPinConfig.PinBaseType == pin.PinBaseType)
			{
				NotificationConfig config = new NotificationConfig(
					typeof(MissingToolNotification),
					new[] { new NotificationButton(Loca.Get("alert_button_ok"), null) },
					new MissingToolNotificationData() { ActivityTypes = _workingPlace.WorkingPlaceTemplate.ActivityTypes });

				_messageBus.Publish(new ShowPopupMessage(this, config));
			}
		}
	}
}

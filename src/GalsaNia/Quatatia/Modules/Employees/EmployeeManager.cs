/*
 * Tracks the employees of the park on screen and of the player's own park, and reacts to bus
 * messages for park loading and switching, ticks, equipment, life phases and backend simulation.
 * The constructor registers the employee reward handler and the user-data subscription.
 * InitializeSelf subscribes the remaining handlers and requests the prototype data; initialization
 * only completes when that response fills the skill, experience and name lists. New employees are
 * created through CreateEmployeeCommand from rewards, sim ticks and the minimum-count top-up,
 * gated by the park's MaySpawnExternalStoniesCounter and the evo level's population limit. It also
 * balances genders and names for new employees, finds singles and possible partners, maps
 * experience to levels and loads body part definitions from a graph.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Effects;
using GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions;
using GalsaNia.Quatatia.Modules.Employees.Lifespan;
using GalsaNia.Quatatia.Modules.Employees.Living;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Needs.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using System;
using System.Linq;
using GalsaNia.Quatatia.Modules.EvoLevel;
using UnityEngine;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Employees
{
	/// <summary>
	/// Serves as employee manager, experience level provider and graph loader at once, so the same
	/// prototype data backs all three roles.
	/// </summary>
	public class EmployeeManager : InitializableService, IEmployeeManager, IExperienceLevelProvider, IGraphLoader
	{
		#region notification ids

		public const int NOTIFICATION_BE_EMPLOYEE_EXPIRED = 210;
		#endregion
		/// <summary>
		/// Stays null until a ParkMessage with employees arrives; while the own park is shown it is
		/// the very same list object as _currentEmployees.
		/// </summary>
		private List<IEmployee> _ownEmployees;
		/// <summary>
		/// Employees of the park currently shown, which may be a visited park; lookups, gender
		/// balancing and name counting all read this list.
		/// </summary>
		private List<IEmployee> _currentEmployees;

		private readonly EmployeeService _service;
		private readonly IInstanceManager _instanceManager;

		/// <summary>
		/// Filled from the prototype response; the experience lookups below return null or throw on
		/// an empty list.
		/// </summary>
		private List<IExperienceLevelInfo> _experienceLevels;
		private List<VOSkillTemplate> _skillTemplates;
		/// <summary>
		/// Null until the prototype response arrives, so name lookups need initialization to have
		/// completed.
		/// </summary>
		private List<IEmployeeName> _employeeNames;
		/// <summary>
		/// Created lazily by AddBodyPart during Load and null until then.
		/// </summary>
		private List<BodyPartDefinition> _bodyParts;

		/// <summary>
		/// Last buff state published, so OnGameTick can publish only when the state flips.
		/// </summary>
		private bool _friendBuffActive;

		/// <summary>
		/// Set from user data; a null value is treated as an inactive buff everywhere below.
		/// </summary>
		public EpochTime FriendBuffActiveTime { get; set; }

		public EmployeeManager(IMessageBus messageBus, EmployeeService employeeService, IInstanceManager instanceManager, IRewardManager rewards) : base(messageBus)
		{
			_service = employeeService;
			_instanceManager = instanceManager;

			_currentEmployees = new List<IEmployee>();
			_experienceLevels = new List<IExperienceLevelInfo>();
			_skillTemplates = new List<VOSkillTemplate>();

			// The counter is raised before creating, so the counter check inside the create
			// methods passes for this reward; for example a counter of 0 becomes 1 and one
			// employee can spawn. The "ignore_limit" key skips the population limit check.
			rewards.AddRewardHandler(RewardType.Employee, (rewardParams) =>
			{
				_instanceManager.Own.ParkManager.ParkData.MaySpawnExternalStoniesCounter++;
				
				if(rewardParams.ContainsKey("ignore_limit"))
					ForceCreateEmployee();
				else
					CreateEmployeeIfPossible();
			});
			// Subscribed here rather than among the cleanup subscriptions, so user data arriving
			// before InitializeSelf still sets FriendBuffActiveTime.
			messageBus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
		}

		public override InitPriority Priority
		{
			get { return InitPriority.Normal; }
		}

		public override int PriorityNum
		{
			get { return 3; }
		}


		protected override void InitializeSelf()
		{
			AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
			AddSubscribtionForCleanup(_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched));
			AddSubscribtionForCleanup(_bus.Subscribe<LifePhaseChangedMessage>(OnLifePhaseChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimTick));
			AddSubscribtionForCleanup(_bus.Subscribe<GameTickMessage>(OnGameTick));
			AddSubscribtionForCleanup(_bus.Subscribe<FoodNeedChangedMessage>(OnFoodNeedChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnBackendSimulation));
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentEquippedMessage>(OnEquipmentEquipped));
			AddSubscribtionForCleanup(_bus.Subscribe<EquipmentUnEquippedMessage>(OnEquipmentUnEquipped));

			// The handler is attached before the request is sent, so a response that completes at
			// once is not missed; IsInitializedSelf is only set in that handler.
			_service.getPrototypeInfos.OnComplete += getPrototypeInfos_OnComplete;
			_service.GetPrototypeInfos();
		}

		/// <summary>
		/// Lists are emptied but their references are kept, so later reads find empty lists instead
		/// of null.
		/// </summary>
		protected override void DeInitializeSelf()
		{
			_service.getPrototypeInfos.OnComplete -= getPrototypeInfos_OnComplete;
			if(_ownEmployees != null)
				_ownEmployees.Clear();
			if(_currentEmployees != null)
				_currentEmployees.Clear();
			if(_experienceLevels != null)
				_experienceLevels.Clear();
			if(_skillTemplates != null)
				_skillTemplates.Clear();
		}

		/// <summary>
		/// Returns the gender in shorter supply among current employees, counting every non-male as
		/// female; for example 3 male and 5 female gives Male. On a tie it looks at own-park
		/// singles that need a partner: more female singles gives Male so they can pair, otherwise
		/// Female.
		/// </summary>
		public Gender DetermineGender()
		{
			//====================================================================
			// Check how many of each gender
			int amountMale = _currentEmployees.Count(e => e.Gender == Gender.Male);
			int amountFemale = _currentEmployees.Count() - amountMale;
			if(amountMale == amountFemale)
			{
				// If both have the same count, return the one that needs a new partner
				List<GameEntity> singles = GetSingles(true).ToList();
				int maleSingles = singles.Count(e => e.GetModule<EmployeeDataProvider>().Data.Gender == Gender.Male);
				int femaleSingles = singles.Count(e => e.GetModule<EmployeeDataProvider>().Data.Gender == Gender.Female);
				return (femaleSingles > maleSingles) ? Gender.Male : Gender.Female;
			}
			return (amountMale < amountFemale) ? Gender.Male : Gender.Female;
		}
		/// <summary>
		/// Balances newborns first (life phase 1), then phase 2, and falls back to DetermineGender
		/// only if both are tied. The rarer gender wins; for example 2 male and 1 female in phase 1
		/// gives Female.
		/// </summary>
		public Gender DetermineGenderChildrenBase()
		{
			//====================================================================
			// Check how many new born, male and female
			IEnumerable<IEmployee> children = _currentEmployees.Where(e => e.LifePhase == 1u).ToList();
			int amountMale = children.Count(c => c.Gender == Gender.Male);
			int amountFemale = children.Count() - amountMale;
			if(amountMale == amountFemale)
			{
				children = _currentEmployees.Where(e => e.LifePhase == 2u).ToList();
				amountMale = children.Count(c => c.Gender == Gender.Male);
				amountFemale = children.Count() - amountMale;
				if(amountMale == amountFemale)
				{
					return DetermineGender();
				}
			}
			return amountFemale < amountMale ? Gender.Female : Gender.Male;
		}

		/// <summary>
		/// Counts how often each name of the given gender is used by current employees and by
		/// pending babies, then returns the least used name of that gender not in ignore. Returns
		/// null when no name of that gender remains.
		/// </summary>
		public IEmployeeName DetermineName(Gender gender, params IEmployeeName[] ignore)
		{
			// Count how often each name is already used
			Dictionary<string, int> nameAmounts = new Dictionary<string, int>();
			foreach(IEmployee employee in _currentEmployees)
			{
				if(employee.Gender != gender) continue;
				if(nameAmounts.ContainsKey(employee.EmployeeNameId))
					nameAmounts[employee.EmployeeNameId]++;
				else
					nameAmounts.Add(employee.EmployeeNameId, 1);
			}

			// Pending babies are read from the own park's buildings that have a BabyCompletionTime
			// set, so names reserved for unborn babies are counted as used.
			IEnumerable<GameEntity> babies = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).Where(e => e.GetModule<LivingPlaceModule>() != null && e.GetModule<LivingPlaceModule>().Building.Data.FamilyInfo != null && e.GetModule<LivingPlaceModule>().Building.Data.FamilyInfo.BabyCompletionTime != null);

			foreach (GameEntity baby in babies)
			{
				if (baby.GetModule<BuildingDataProvider>().Data.FamilyInfo.BabyGender == gender)
				{
					// Babies without a chosen name yet reserve nothing and are skipped.
					if (string.IsNullOrEmpty(baby.GetModule<BuildingDataProvider>().Data.FamilyInfo.BabyNameId))
						continue;

					if (nameAmounts.ContainsKey(baby.GetModule<BuildingDataProvider>().Data.FamilyInfo.BabyNameId))
						nameAmounts[baby.GetModule<BuildingDataProvider>().Data.FamilyInfo.BabyNameId]++;
					else
						nameAmounts.Add(baby.GetModule<BuildingDataProvider>().Data.FamilyInfo.BabyNameId, 1);
				}
			}

			// Get the name with the lowest amount that is fitting the gender
			IEmployeeName result = null;
			int minCount = int.MaxValue;
			foreach (IEmployeeName name in GetEmployeeNames())
			{
				if(name.Gender != gender || ignore.Contains(name)) continue;
				int count = nameAmounts.ContainsKey(name.Id) ? nameAmounts[name.Id] : 0;
				// Each later name with the same lowest count replaces the current choice with a
				// 50% chance, so with three tied names the last one is picked half the time and
				// the first a quarter.
				if(count == minCount && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
				{
					result = name;
					minCount = count;
				}
				else if(count < minCount)
				{
					result = name;
					minCount = count;
				}
			}
			return result;
		}
		/// <summary>
		/// Only acts in the own park with a positive spawn counter and below the population limit.
		/// WorkerType.Start is used when the population is exactly 1, External otherwise.
		/// </summary>
		public void CreateEmployeeIfPossible()
		{
			if (_instanceManager.Current.IsOwn)
			{
				int externals = _instanceManager.Own.ParkManager.ParkData.MaySpawnExternalStoniesCounter;
				if (externals > 0 && !MaxPopulationReached())
				{
					CreateEmployeeCommand command = new CreateEmployeeCommand(3, (_instanceManager.Own.ParkManager.ParkData.CurrentPopulation == 1) ? WorkerType.Start : WorkerType.External);
					command.Execute();
				}
			}
		}
		/// <summary>
		/// Same as CreateEmployeeIfPossible but without the population limit check, used for
		/// rewards flagged to ignore it.
		/// </summary>
		private void ForceCreateEmployee()
		{
			if (_instanceManager.Current.IsOwn && _instanceManager.Own.ParkManager.ParkData.MaySpawnExternalStoniesCounter > 0)
			{
				CreateEmployeeCommand command = new CreateEmployeeCommand(3, (_instanceManager.Own.ParkManager.ParkData.CurrentPopulation == 1) ? WorkerType.Start : WorkerType.External);
				command.Execute();
			}
		}

		public void AddEmployee(IEmployee employee)
		{
			_currentEmployees.Add(employee);
			
			// The message carries the live list, not a snapshot.
			_bus.Publish(new EmployeesChangedMessage(this, _currentEmployees));
		}
		/// <summary>
		/// Works on the own park: deselects the employee, removes it from the own list and its
		/// living place family, lowers the population, removes the entity, tops the count back up
		/// and then publishes the own list.
		/// </summary>
		public void RemoveEmployee(EmployeeDataProvider employee)
		{
			if (employee.Selected)
			{
				employee.Selected = false;
			}
			_ownEmployees.Remove(employee.Data);

			if (employee.Data.LivingPlaceId != null)
			{
				GameEntity livingPlace = _instanceManager.Own.EntityManager
					.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS)
					.FirstOrDefault(b => b.GetModule<BuildingDataProvider>().Data.id == (string) employee.Data.LivingPlaceId);

				if (livingPlace != null)
				{
					livingPlace.GetModule<BuildingDataProvider>().Data.FamilyInfo.Employees.Remove(employee.Data.Id);
					// The whole couple is cleared, so the remaining partner counts as single again
					// in GetSingles.
					if (livingPlace.GetModule<BuildingDataProvider>().Data.FamilyInfo.Couple.Contains(employee.Data.Id))
					{
						livingPlace.GetModule<BuildingDataProvider>().Data.FamilyInfo.Couple.Clear();
					}
				}
			}
			ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.ParkData.CurrentPopulation--;
			_instanceManager.Own.EntityManager.RemoveEntity(employee.Owner);

			CheckStonieAnmount();
			_bus.Publish(new EmployeesChangedMessage(this, _ownEmployees));
		}

		public IEnumerable<BodyPartDefinition> GetBodyPartDefinitions()
		{
			return _bodyParts;
		}
		public IEnumerable<VOSkillTemplate> GetSkillTemplates()
		{
			return _skillTemplates;
		}
		public VOSkillTemplate GetSkillTemplate(string id)
		{
			return _skillTemplates.Find(skill => skill.Id == id);
		}
		public IEmployee GetEmployee(string id)
		{
			return _currentEmployees.FirstOrDefault(employee => employee.Id == id);
		}
		public IEnumerable<IEmployee> GetEmployees()
		{
			return _currentEmployees;
		}
		public IEnumerable<IEmployeeName> GetEmployeeNames()
		{
			return _employeeNames;
		}

		/// <summary>
		/// All work times are calculated before any employee is unassigned, so each time reflects
		/// the assigned state; the sequence is enumerated twice, once per loop.
		/// </summary>
		public IEnumerable<EmployeeWorkTime> UnassignAll(IEnumerable<EmployeeDataProvider> employees)
		{
			List<EmployeeWorkTime> result = new List<EmployeeWorkTime>();
			foreach(EmployeeDataProvider employee in employees)
				result.Add(new EmployeeWorkTime { EmployeeId = employee.Id, WorkTime = employee.CalcWorkTime() });
			foreach (EmployeeDataProvider employee in employees)
				employee.Unassign();
			return result;
		}

		/// <summary>
		/// From evo level 2 upward keeps at least three own employees; with one employee,
		/// amountToSpawn is 3 - 1 = 2. This path ignores the spawn counter and the population
		/// limit.
		/// </summary>
		public void CheckStonieAnmount()
		{
			if (ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel < 2)
			{
				return;
			}

			if (_ownEmployees.Count >= 3)
			{
				return;
			}
			int amountToSpawn = 3 - _ownEmployees.Count;
			for (int i = 0; i < amountToSpawn; i++)
			{
				CreateEmployeeCommand command = new CreateEmployeeCommand(3, WorkerType.External);
				command.Execute();
			}
		}

		/// <summary>
		/// Only own-park employees in life phases 3 and 4 are considered. An employee is single
		/// without a living place, with an empty couple, or when the couple does not contain its
		/// id; needingPartnerOnly further requires NeedsPartnerAgeReached.
		/// </summary>
		public IEnumerable<GameEntity> GetSingles(bool needingPartnerOnly = false)
		{
			IEnumerable<GameEntity> employees = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES);
			List<GameEntity> singles = new List<GameEntity>();
			foreach (GameEntity entity in employees)
			{
				EmployeeDataProvider data = entity.GetModule<EmployeeDataProvider>();
				EmployeeLivingPlaceModule living = entity.GetModule<EmployeeLivingPlaceModule>();
				if (data.Data.LifePhase != 3u && data.Data.LifePhase != 4u)
					continue;

				bool isSingle = living.GetLivingPlace() == null
					|| living.GetLivingPlace().Data.FamilyInfo.Couple.Count == 0
					|| !living.GetLivingPlace().Data.FamilyInfo.Couple.Contains(data.Data.Id);

				if (isSingle && (!needingPartnerOnly || data.Data.NeedsPartnerAgeReached))
					singles.Add(entity);
			}
			return singles;
		}

		/// <summary>
		/// Related means sharing at least one parent, or one being listed as the other's parent.
		/// </summary>
		public bool AreEmployeesRelated(EmployeeDataProvider employee, EmployeeDataProvider other)
		{
			// Siblings share a parent
			if (employee.Data.Parents.Any(parent => other.Data.Parents.Contains(parent)))
				return true;

			// Parent and child
			return other.Data.Parents.Contains(employee.Id) || employee.Data.Parents.Contains(other.Data.Id);
		}

		/// <summary>
		/// Lazily filters out the employee itself, the same gender and relatives, so the result is
		/// evaluated each time it is enumerated.
		/// </summary>
		public IEnumerable<GameEntity> GetPossiblePartners(EmployeeDataProvider employee, IEnumerable<GameEntity> singles)
		{
			return singles.Where(validEmployee =>
			{
				if (validEmployee == employee.Owner)
					return false;
				EmployeeDataProvider candidate = validEmployee.GetModule<EmployeeDataProvider>();
				if (employee.Data.Gender == candidate.Data.Gender)
					return false;
				return !AreEmployeesRelated(employee, candidate);
			});
		}

		public int GetCurrentPopulation()
		{
			return _instanceManager.Own.ParkManager.ParkData.CurrentPopulation;
		}

		private void OnUserReceived(UserDataReceivedMessage messsage)
		{
			FriendBuffActiveTime = messsage.UserData.FriendBuffActiveTime;
		}

		/// <summary>
		/// GetEmployeeEntity searches the park currently shown; clothing also changes the entity's
		/// look, so a state change is published to refresh it.
		/// </summary>
		public void OnEquipmentEquipped(EquipmentEquippedMessage msg)
		{
			GameEntity entity = GetEmployeeEntity(msg.Employee);
			entity.GetModule<EmployeeDataProvider>().PlayHappy();
			if(msg.Equipment.Template.HasExtensionData<IClothingTemplate>())
			{
				_bus.Publish(new EntityStateChangedMessage(this, entity));
			}
		}

		public void OnEquipmentUnEquipped(EquipmentUnEquippedMessage msg)
		{
			GameEntity entity = GetEmployeeEntity(msg.Employee);

			if(msg.Equipment.Template.HasExtensionData<IClothingTemplate>())
			{
				_bus.Publish(new EntityStateChangedMessage(this, GetEmployeeEntity(msg.Employee)));
			}
			// Effects granted by the item's product template are deactivated one by one on the
			// employee's effect module.
			if(msg.Equipment.Template.ProductTemplate.HasExtensionData<IEmployeeEffectsTemplate>())
			{
				foreach(IEmployeeEffect effect in msg.Equipment.Template.ProductTemplate.GetExtensionData<IEmployeeEffectsTemplate>().Effects)
				{
					entity.GetModule<EmployeeEffectModule>().DeactivateEffect(effect);
				}
			}
		}

		/// <summary>
		/// Replaces the prototype lists wholesale and then marks initialization as complete.
		/// </summary>
		private void getPrototypeInfos_OnComplete(EmployeePrototypeInfos response)
		{
			_skillTemplates = response.SkillInfos.ToList();
			_experienceLevels = response.ExperienceInfos.Cast<IExperienceLevelInfo>().ToList();
			_employeeNames = response.EmployeeNames.Cast<IEmployeeName>().ToList();

			IsInitializedSelf = true;
		}

		private void OnParkReceived(ParkMessage message)
		{
			if (_instanceManager.Current.IsOwn && message.Park.Employees != null)
			{
				// Both fields point to one list, so later changes through either field are seen by
				// both until a visit separates them.
				_currentEmployees = _ownEmployees = message.Park.Employees.Cast<IEmployee>().ToList();
				SetEmployeeNames();
				UpdateSkills();
				_bus.Publish(new EmployeesChangedMessage(this, _currentEmployees));
				// The buff state is recomputed and published on every own-park load, then the
				// employee count is topped up.
				_friendBuffActive = FriendBuffActiveTime != null && FriendBuffActiveTime.GetRemainingSeconds() > 0L;
				_bus.Publish(new FriendBuffChangedMessage(this, _friendBuffActive));
				CheckStonieAnmount();
			}
			else if (!_instanceManager.Current.IsOwn && message.Park.Employees != null)
			{
				// Visiting another park: the own list is kept as a copy before the
				// visited park's employees take over _currentEmployees.
				if (_ownEmployees == null || _currentEmployees == _ownEmployees)
					_ownEmployees = _currentEmployees.ToList();
				_currentEmployees = message.Park.Employees.Cast<IEmployee>().ToList();
				SetEmployeeNames();
			}
		}

		/// <summary>
		/// Adds a skill for each template the employee does not have yet; templates are compared by
		/// reference.
		/// </summary>
		private void UpdateSkills()
		{
			foreach(IEmployee employee in _currentEmployees)
			{
				foreach(VOSkillTemplate template in _skillTemplates)
				{
					if(employee.Skills.FirstOrDefault(skill => skill.Template == template) == null)
					{
						employee.AddSkill(SkillType.CreateSkillBySkillType(template.skill_type, template));
					}
				}
			}
		}

		/// <summary>
		/// Only the return to the own park is handled here: the saved own list is restored and the
		/// buff state republished, while visited parks are loaded through ParkMessage.
		/// </summary>
		private void OnParkSwitched(ParkSwitchedMessage message)
		{
			if (message.IsOwn)
			{
				_currentEmployees = _ownEmployees;
				_friendBuffActive = FriendBuffActiveTime != null && FriendBuffActiveTime.GetRemainingSeconds() > 0L;
				_bus.Publish(new FriendBuffChangedMessage(this, _friendBuffActive));
			}
		}
		/// <summary>
		/// Resolves each employee's name from its name id; an id with no matching name leaves Name
		/// null.
		/// </summary>
		private void SetEmployeeNames()
		{
			foreach(IEmployee employee in _currentEmployees)
			{
				employee.Name = _employeeNames.FirstOrDefault(e => e.Id == employee.EmployeeNameId);
			}
		}
		private void OnLifePhaseChanged(LifePhaseChangedMessage msg)
		{
			msg.Employee.Experience.Max = GetMaxExperience(msg.Employee.LifePhase);
		}
		/// <summary>
		/// Publishes only when the buff expires or starts, not on every tick.
		/// </summary>
		private void OnGameTick(GameTickMessage msg)
		{
			bool buffNowActive = FriendBuffActiveTime != null && FriendBuffActiveTime.GetRemainingSeconds() > 0L;
			if (_friendBuffActive != buffNowActive)
			{
				_friendBuffActive = buffNowActive;
				_bus.Publish(new FriendBuffChangedMessage(this, _friendBuffActive));
			}
		}
		/// <summary>
		/// Each sim tick first tries to spawn an employee and then runs death checks.
		/// </summary>
		private void OnSimTick(SimTickMessage msg)
		{
			CreateEmployeeIfPossible();
			CheckDeadEmployees();
		}

		private void CheckDeadEmployees()
		{
			// Copied to a list first, so the loop does not enumerate the entity manager's
			// collection while death checks run.
			List<GameEntity> employees = _instanceManager.Own.EntityManager
				.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).ToList();

			foreach(GameEntity employee in employees)
			{
				EmployeeDeathModule deathMod = employee.GetModule<EmployeeDeathModule>();
				deathMod.CheckDeath(true);
			}
		}

		private void OnBackendSimulation(ParkBackendSimulationMessage msg)
		{
			// Records a pending baby in its building and raises the population right away, before
			// the baby entity exists; an unknown building id throws.
			if(msg.Simulation.BabyInfo != null)
			{
				GameEntity building = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Id == msg.Simulation.BabyInfo.BuildingInstanceId);
				if(building == null)
					throw new Exception("Tried to create baby in building that does not exist");
				BuildingDataProvider buildingData = building.GetModule<BuildingDataProvider>();
				buildingData.Data.FamilyInfo.BabyCompletionTime = msg.Simulation.BabyInfo.BabyCompletionTime;
				buildingData.Data.FamilyInfo.BabyCount++;
				buildingData.Data.FamilyInfo.BabySkillPoints = msg.Simulation.BabyInfo.BabySkillPoints;
				_instanceManager.Own.ParkManager.ParkData.CurrentPopulation++;
			}
		}
		private void OnFoodNeedChanged(FoodNeedChangedMessage msg)
		{
			// Every current employee plays the happy animation when the message's New flag is
			// false.
			if(!msg.New)
				_currentEmployees.ForEach(e => GetEmployeeEntity(e).GetModule<EmployeeDataProvider>().PlayHappy());
		}
		/// <summary>
		/// Searches the park currently shown and returns null if no entity has the employee's id.
		/// </summary>
		public GameEntity GetEmployeeEntity(IEmployee employee)
		{
			return _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).FirstOrDefault(e => e.GetModule<EmployeeDataProvider>().Id == employee.Id);
		}
		private bool MaxPopulationReached()
		{
			IEvoLevelProvider evo = ServiceLocator.Instance.GetService<IEvoLevelProvider>();
			// The limit comes from the current evo level; reaching it exactly already counts as
			// full.
			return _instanceManager.Own.ParkManager.ParkData.CurrentPopulation >= evo.EvoLevel.PopulationLimit;
		}

		/// <summary>
		/// Returns the highest experience threshold among all levels, so every life phase gets the
		/// same maximum.
		/// </summary>
		public ulong GetMaxExperience(uint lifePhase)
		{
			return _experienceLevels.OrderByDescending(info => info.Experience).FirstOrDefault().Experience;
		}

		public IEnumerable<IExperienceLevelInfo> GetExperienceLevels(IExperienceInfo oldExperience, IExperienceInfo newExperience)
		{
			// Returns every level whose threshold was crossed, old < threshold <= new; with
			// thresholds 100, 200, 300 and experience moving from 90 to 250 it yields 100 and 200.
			return _experienceLevels.Where(level => oldExperience.Current < level.Experience && newExperience.Current >= level.Experience);
		}

		public IExperienceLevelInfo GetExperienceLevelInfo(IExperienceInfo experience)
		{
			// Picks the highest threshold not above the current experience; 250 gives the level at
			// 200, and anything below the lowest threshold gives null.
			return _experienceLevels.OrderByDescending(info => info.Experience).FirstOrDefault(info => experience.Current >= info.Experience);
		}

		public IExperienceLevelInfo GetExperienceLevelInfo(uint level)
		{
			return _experienceLevels.FirstOrDefault(info => info.Level == level);
		}


		/// <summary>
		/// Each "parts" child becomes a body part tagged with this element's gender attribute, or
		/// an empty string when the attribute is absent.
		/// </summary>
		public void Load(IGraphSerializer element)
		{
			foreach (IGraphSerializer part in element.GetChildNodes("parts")) 
			{
				AddBodyPart(part, element.GetAttribute( "gender", string.Empty));
			}
		}

		private void AddBodyPart(IGraphSerializer part, string gender)
		{
			if (_bodyParts == null)
			{
				_bodyParts = new List<BodyPartDefinition>();
			}

			BodyPartDefinition partDefinition = new BodyPartDefinition(part, gender);

			// Each "part" child node becomes a variant of the definition before it is stored.
			IEnumerable<IGraphSerializer> variants = part.GetChildNodes("part");
			if (variants != null)
			{
				foreach (IGraphSerializer variant in variants)
				{
					partDefinition.AddVariant(new BodyPartVariant(variant));
				}
			}
			
			_bodyParts.Add(partDefinition);
		}
	}
}

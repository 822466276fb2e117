/*
 * Builds a new employee record whose colours and body parts favour what the current workforce uses
 * least, spawns its entity in the player's park and registers it. ExecuteCommand fills
 * _newEmployee step by step: the base record, gender and name, DetermineColors and
 * DetermineBodyParts (both counting over _currentEmployees), park population bookkeeping, and
 * entity creation and placement. It then registers the employee and starts a delayed popup.
 * AddTransferData reports fields of that same record, so it relies on ExecuteCommand having set
 * _newEmployee.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Lifespan;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using GalsaNia.Quatatia.Modules.Items.Equipment.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.DataTransfer;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
	public class CreateEmployeeCommand : AbstractCommand
	{
		/// <summary>
		/// Deferred LINQ query, so the LifePhase filter runs again over whatever GetEmployees
		/// returned each time the colour or body-part code enumerates it.
		/// </summary>
		private IEnumerable<IEmployee> _currentEmployees;
		/// <summary>
		/// Protected so the subclass can adjust the record after the base ExecuteCommand has built
		/// it.
		/// </summary>
		protected VOEmployee _newEmployee;
		private uint _lifePhase;
		private WorkerType _workerType;
		private VOFamilyInfo _familyInfo;

		public CreateEmployeeCommand(uint lifePhase = 3, WorkerType workerType = WorkerType.External, VOFamilyInfo familyInfo = null)
		{
			_currentEmployees = _employeeManager.GetEmployees().Where(e => e.LifePhase != 4);
			_lifePhase = lifePhase;
			_workerType = workerType;
			_familyInfo = familyInfo;
		}

		/// <summary>
		/// When set, the entity is placed on this cell and all focus-cell and free-cell searching
		/// is skipped.
		/// </summary>
		public Cell SpawnAtCell
		{
			get;
			set;
		}

		protected override void ExecuteCommand()
		{
			IExperienceLevelProvider provider = ServiceLocator.Instance.GetService<IExperienceLevelProvider>();

			// Experience starts at zero with its maximum taken from the level provider for the
			// starting life phase; the lifespan comes from a named constant.
			_newEmployee = new VOEmployee
			{
				id = MongoId.CreateNew(),
				LifePhase = _lifePhase,
				Age = LifePhase.GetStartAge(_lifePhase),
				LifeSpan = (ulong)GalsaNia.Quatatia.Services.Const.Get("employee_max_lifespan"),
				workingPlaceType = WorkingPlaceType.NONE,
				Experience = new VOExperience
				{
					Current = 0,
					Points = 0,
					Max = provider.GetMaxExperience(_lifePhase),
					BonusFactor = 1f,
				},
				skills = new List<Skills.ISkill>(),
				Parents = new List<MongoId>(),
				WorkerType = _workerType,
				Inventory = new VOEmployeeInventory
				{
					Slots = new List<VOEmployeeInventorySlot>
					{
						new VOEmployeeInventorySlot
						{
							// There are seven slots in all: the first is open with no categories,
							// the next three are locked, and the last three are open and limited
							// to Clothing.
							Id = MongoId.CreateNew(),
							Locked = false,
							Categories = new List<ProductCategory>()
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = true,
							Categories = new List<ProductCategory>()
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = true,
							Categories = new List<ProductCategory>()
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = true,
							Categories = new List<ProductCategory>()
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = false,
							Categories = new List<ProductCategory>
							{
								ProductCategory.Clothing
							}
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = false,
							Categories = new List<ProductCategory>
							{
								ProductCategory.Clothing
							}
						},
						new VOEmployeeInventorySlot
						{
							Id = MongoId.CreateNew(),
							Locked = false,
							Categories = new List<ProductCategory>
							{
								ProductCategory.Clothing
							}
						}
					}
				}
			};

			// Without family info the employee manager picks gender and name; with it both come
			// from the family data, and First throws if no known name has the baby's name id.
			if(_familyInfo == null)
			{
				_newEmployee.Gender = _employeeManager.DetermineGender();
				IEmployeeName name = _employeeManager.DetermineName(_newEmployee.Gender);

				_newEmployee.EmployeeNameId = name.Id;
				_newEmployee.Name = name;
			}
			else
			{
				_newEmployee.Gender = _familyInfo.BabyGender;
				_newEmployee.EmployeeNameId = _familyInfo.BabyNameId;
				_newEmployee.Name = _employeeManager.GetEmployeeNames().First(p => p.Id.Equals(_familyInfo.BabyNameId));
			}
			// Both helpers read _newEmployee.Gender, and the body-part helper also reads
			// LifePhase, so they must run after those are set above.
			DetermineColors();
			DetermineBodyParts();

			IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			Park.Instance park = instanceManager.Own;

			// Example: an internal worker created while the population is 1 still decrements the
			// external spawn counter, and then the population becomes 2. An internal worker
			// created at population 5 leaves the counter alone.
			if(_workerType == WorkerType.External || park.ParkManager.ParkData.CurrentPopulation == 1)
			{
				park.ParkManager.ParkData.MaySpawnExternalStoniesCounter--;
			}

			park.ParkManager.ParkData.CurrentPopulation++;

			IFactoryManager factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();

			// The lower-cased gender name selects the entity type in the worker factory.
			string type = _newEmployee.Gender.ToString().ToLower();
			var entity = factoryManager.GetWorkerFactory().CreateEntity(
				type,
				park.PathNetwork,
				_newEmployee
			);

			if(SpawnAtCell != null)
			{
				entity.Spatial.MoveTo(SpawnAtCell);
			}
			else
			{
				// Placement falls back in stages. It first tries the focus cell, or a fixed
				// default cell when there is no focus component. If that cell is blocked for
				// unassigned workers, it takes a random free cell within the spawn area. If that
				// search returns null, it takes any free cell.
				FocusAndSpawnComponent focusAndSpawnComponent = _instanceManager.FocusAndSpawnComponent;

				var newFocusCell = (focusAndSpawnComponent != null) ? focusAndSpawnComponent.FocusCell : Cell.GetCell(106, 106, 0);
				bool focussedIsBlocked = _instanceManager.Current.PathNetwork.IsCellBlocked(newFocusCell, Paths.PathNetwork.PathGroups.UnassignedDudes);

				Cell tmpCell;
				if (!focussedIsBlocked)
				{
					tmpCell = (focusAndSpawnComponent != null) ? focusAndSpawnComponent.FocusCell : Cell.GetCell(106, 106, 0);
				}
				else
				{
					tmpCell = _instanceManager.Current.PathNetwork.GetRandomFreeCell(Paths.PathNetwork.PathGroups.UnassignedDudes, (focusAndSpawnComponent!=null) ? focusAndSpawnComponent.SpawnCell : Cell.GetCell(96, 115, 0), (focusAndSpawnComponent!=null) ? focusAndSpawnComponent.SpawnSize : 3);
				}
				if (tmpCell == null)
				{
					tmpCell = _instanceManager.Current.PathNetwork.GetRandomFreeCell(Paths.PathNetwork.PathGroups.UnassignedDudes, null, 0);
				} 
				entity.Spatial.MoveTo(tmpCell);
			}

			// The entity joins the park before the record is added to the manager, and the popup
			// follows one second later through a coroutine.
			park.EntityManager.AddEntity(entity);
			
			_employeeManager.AddEmployee(_newEmployee);

			_coroutineStarter.StartCoroutine(ShowPopUpDelayed());
		}

		/// <summary>
		/// Virtual, so a subclass can change or replace the delayed notification.
		/// </summary>
		protected virtual IEnumerator ShowPopUpDelayed()
		{
			yield return new WaitForSeconds(1f);
			ShowPopUp();
		}

		public override void ActionDone(ExecutionBatchResult result)
		{
			base.ActionDone(result);
		}

		/// <summary>
		/// Each channel gets the palette entry that current employees use least. The chosen Color
		/// is stored as an r, g, b float list, which is the shape the counting code compares.
		/// </summary>
		private void DetermineColors()
		{
			_newEmployee.Colors = new VOColorScheme();

			var distribution = ColorDistribution();

			Color cloth = FindRarestColor(distribution["cloth"], ActorFactory.ClothColors);
			_newEmployee.Colors.ClothRGB = new List<float>(new[] { cloth.r, cloth.g, cloth.b });
			Color hair = FindRarestColor(distribution["hair"], ActorFactory.HairColors);
			_newEmployee.Colors.HairRGB = new List<float>(new[] { hair.r, hair.g, hair.b });
			Color skin = FindRarestColor(distribution["skin"], ActorFactory.SkinColors);
			_newEmployee.Colors.SkinRGB = new List<float>(new[] { skin.r, skin.g, skin.b });
			Color shoe = FindRarestColor(distribution["shoe"], ActorFactory.ShoeColors);
			_newEmployee.Colors.ShoeRGB = new List<float>(new[] { shoe.r, shoe.g, shoe.b });
			Color accessory = FindRarestColor(distribution["accessory"], ActorFactory.SkinColors);
			_newEmployee.Colors.AccessoryRGB = new List<float>(new[] { accessory.r, accessory.g, accessory.b });
		}

		/// <summary>
		/// Counts, per colour channel, how many current employees use each exact RGB triple.
		/// List&lt;float&gt; keys compare by reference, so an existing key is found by matching its
		/// three components, and a new key is the employee's own list.
		/// </summary>
		private Dictionary<string, Dictionary<List<float>, int>> ColorDistribution()
		{
			var distribution = new Dictionary<string, Dictionary<List<float>, int>>();
			distribution.Add("cloth", new Dictionary<List<float>, int>());
			distribution.Add("hair", new Dictionary<List<float>, int>());
			distribution.Add("skin", new Dictionary<List<float>, int>());
			distribution.Add("shoe", new Dictionary<List<float>, int>());
			distribution.Add("accessory", new Dictionary<List<float>, int>());

			foreach (var employee in _currentEmployees)
			{
				// Example: two employees whose cloth lists are separate instances of 1,0,0 end up
				// as a single key with count 2.
				List<float> key = distribution["cloth"].Keys.FirstOrDefault(e => e[0] == employee.Colors.ClothRGB[0] && e[1] == employee.Colors.ClothRGB[1] && e[2] == employee.Colors.ClothRGB[2]);
				if (key != null)
				{
					distribution["cloth"][key]++;
				}
				else
				{
					distribution["cloth"].Add(employee.Colors.ClothRGB, 1);
				}

				key = distribution["hair"].Keys.FirstOrDefault(e => e[0] == employee.Colors.HairRGB[0] && e[1] == employee.Colors.HairRGB[1] && e[2] == employee.Colors.HairRGB[2]);
				if (key != null)
				{
					distribution["hair"][key]++;
				}
				else
				{
					distribution["hair"].Add(employee.Colors.HairRGB, 1);
				}

				key = distribution["skin"].Keys.FirstOrDefault(e => e[0] == employee.Colors.SkinRGB[0] && e[1] == employee.Colors.SkinRGB[1] && e[2] == employee.Colors.SkinRGB[2]);
				if (key != null)
				{
					distribution["skin"][key]++;
				}
				else
				{
					distribution["skin"].Add(employee.Colors.SkinRGB, 1);
				}

				key = distribution["shoe"].Keys.FirstOrDefault(e => e[0] == employee.Colors.ShoeRGB[0] && e[1] == employee.Colors.ShoeRGB[1] && e[2] == employee.Colors.ShoeRGB[2]);
				if (key != null)
				{
					distribution["shoe"][key]++;
				}
				else
				{
					distribution["shoe"].Add(employee.Colors.ShoeRGB, 1);
				}

				key = distribution["accessory"].Keys.FirstOrDefault(e => e[0] == employee.Colors.AccessoryRGB[0] && e[1] == employee.Colors.AccessoryRGB[1] && e[2] == employee.Colors.AccessoryRGB[2]);
				if (key != null)
				{
					distribution["accessory"][key]++;
				}
				else
				{
					distribution["accessory"].Add(employee.Colors.AccessoryRGB, 1);
				}
			}
			return distribution;
		}

		/// <summary>
		/// Picks the palette colour with the lowest count. Colours missing from the distribution
		/// count as 0, and an empty palette returns white. On a tie the current pick is replaced
		/// with probability one half, so with three tied colours the last wins half the time and
		/// each of the first two a quarter.
		/// </summary>
		private Color FindRarestColor(Dictionary<List<float>, int> distribution, IList<Color> colors)
		{
			Color rarest = Color.white;
			int rarestCount = int.MaxValue;
			foreach (Color color in colors)
			{
				int count = 0;
				foreach (List<float> key in distribution.Keys)
				{
					// Uses exact float equality, so a palette colour matches only if an employee
					// stored precisely the same components.
					if (color.r == key[0] && color.g == key[1] && color.b == key[2])
					{
						count = distribution[key];
						break;
					}
				}
				if(count == rarestCount && UnityEngine.Random.Range(0f,1f) > 0.5f)
				{
					rarest = color;
					rarestCount = count;
				} 
				else if(count < rarestCount)
				{
					rarest = color;
					rarestCount = count;
				}
			}
			return rarest;
		}

		/// <summary>
		/// Chooses one variant id per body-part definition for the new employee's gender,
		/// preferring the variants least used among current employees of that same gender.
		/// </summary>
		private void DetermineBodyParts()
		{
			var distribution = new Dictionary<string, int>();
			foreach (IEmployee employee in _currentEmployees)
			{
				if (employee.Gender != _newEmployee.Gender)
					continue;
				
				foreach (string part in employee.Parts)
				{
					if (distribution.ContainsKey(part))
						distribution[part]++;
					else
						distribution.Add(part, 1);
				}
			}

			IEnumerable<BodyPartDefinition> partsToCreate = _employeeManager.GetBodyPartDefinitions().Where(e => e.Gender == _newEmployee.Gender);
			_newEmployee.Parts = new List<string>();
			foreach (BodyPartDefinition bodyPart in partsToCreate)
			{
				string ident = string.Empty;
				int selectionCount = Int32.MaxValue;
				// Candidates are only the variants with no clothing category whose MinPhase to
				// MaxPhase range contains the new life phase. Ties use the same coin flip as the
				// colour pick.
				foreach (BodyPartVariant version in bodyPart.Variants.Where(v => v.Category == ClothingType.None))
				{
					if (version.MinPhase > _newEmployee.LifePhase || version.MaxPhase < _newEmployee.LifePhase)
					{
						continue;
					}

					int count = distribution.ContainsKey(version.Id) ? distribution[version.Id] : 0;
					if (count == selectionCount && UnityEngine.Random.Range(0f, 1f) > 0.5f)
					{
						ident = version.Id;
						selectionCount = count;
					}
					else if (count < selectionCount)
					{
						ident = version.Id;
						selectionCount = count;
					}
				}
				// If no variant qualifies, the initial empty id is still added, which keeps one
				// entry per definition.
				_newEmployee.Parts.Add(ident);
			}
		}

		/// <summary>
		/// Publishes a new-employee popup that carries the created record and a single OK button.
		/// </summary>
		private void ShowPopUp()
		{
			NotificationButton[] buttons = new NotificationButton[1];
			buttons[0] = new NotificationButton(Loca.Get("alert_button_ok"), null);

			var data = new NewEmployeeNotifcationData(_newEmployee);
			NotificationConfig newEmployeeNotificationConfig = new NotificationConfig(typeof(NewEmployeeNotification), buttons, data);
			_messageBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, newEmployeeNotificationConfig));
		}

		/// <summary>
		/// Sends the generated id as forced_id together with the chosen colours, parts, gender,
		/// life phase, name id and inventory. It reads _newEmployee, which only ExecuteCommand
		/// assigns.
		/// </summary>
		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("forced_id", _newEmployee.Id);
			data.Add("hairColor", _newEmployee.Colors.HairRGB);
			data.Add("skinColor", _newEmployee.Colors.SkinRGB);
			data.Add("clothColor", _newEmployee.Colors.ClothRGB);
			data.Add("shoeColor", _newEmployee.Colors.ShoeRGB);
			data.Add("accessoryColor", _newEmployee.Colors.AccessoryRGB);
			data.Add("parts", _newEmployee.Parts);
			data.Add("gender", _newEmployee.Gender.ToString());
			data.Add("lifePhase", _newEmployee.LifePhase);
			data.Add("name", _newEmployee.EmployeeNameId);
			data.Add("inventory", _newEmployee.Inventory);
		}

		public override string CommandName
		{
			get
			{
				return "createEmployee";
			}
		}
	}
}

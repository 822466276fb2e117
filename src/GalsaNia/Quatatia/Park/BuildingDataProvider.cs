/*
 * Adapts a building's template and saved data to the park entity framework. It chooses
 * type-specific create and remove commands, applies upgrade bonuses to slots, energy and resident
 * experience, and decides when removal is allowed. BuildingType is a string-backed enumeration
 * with a fixed registry filled in its static constructor. BuildingTypeConverter reads and writes
 * it as its string so JSON fields round-trip through that registry.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Items.Food.Commands;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Research.Commands;
using GalsaNia.Quatatia.Modules.Repair.Commands;
using GalsaNia.Quatatia.Modules.Repair;
using GalsaNia.Quatatia.Modules.Storage.Commands;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.EventBuildings;
using GalsaNia.Quatatia.Modules.EventBuildings.commands;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Park
{
	public class BuildingDataProvider : ParkObjectDataProvider<VOBuildingTemplate, VOBuilding>, IUpgradable, IRemovable
	{
		public BuildingType BuildingType
		{
			get{ return template.building_type; }
		}

		#region Constructors

		/// <summary>
		/// Action names passed to the create, update and remove commands for buildings.
		/// </summary>
		public BuildingDataProvider(GameEntity owner, VOBuildingTemplate template, VOBuilding building) : base( owner, template, building, GameEntityTypeStone.BUILDINGS)
		{
			removalAction = "removeBuilding";
			updateAction = "updateBuilding";
			createAction = "createBuilding";
		}

		#endregion Constructors

		#region Public API

		/// <summary>
		/// Picks the creation command by building type. Types without their own command, such as
		/// house or cave, fall back to the base command.
		/// </summary>
		public override CreateEntityCommand CreateEntityCommand()
		{
			if( Template.building_type == BuildingType.PRODUCTION )
				return new CreateProductionBuildingCommand( createAction, this, _defaultSound );
			if( Template.building_type == BuildingType.RESEARCH )
				return new CreateResearchBuildingCommand( createAction, this, _defaultSound );
			if( Template.building_type == BuildingType.POPULATION )
				return new CreatePopulationBuildingCommand( createAction, this, _defaultSound );
			if( Template.building_type == BuildingType.STORAGE )
				return new CreateStorageBuildingCommand( createAction, this, _defaultSound );
			if( Template.building_type == BuildingType.FOODSTORAGE )
				return new CreateFoodStorageBuildingCommand( createAction, this, _defaultSound );
			if (Template.building_type == BuildingType.REPAIR)
				return new CreateRepairBuildingCommand(createAction, this, _defaultSound);
			if (Template.building_type == BuildingType.EVENTBUILDING)
				return new CreateEventBuildingCommand(createAction, this, _defaultSound);

			return base.CreateEntityCommand();
		}
		/// <summary>
		/// Only storage and food storage have special removal commands, and every other type uses
		/// the base command.
		/// </summary>
		public override RemoveEntityCommand RemoveEntityCommand()
		{
			if( Template.building_type == BuildingType.STORAGE )
				return new RemoveStorageBuildingCommand( removalAction, this );
			if( Template.building_type == BuildingType.FOODSTORAGE )
				return new RemoveFoodStorageBuildingCommand( removalAction, this );
			
			return base.RemoveEntityCommand();
		}
		#endregion Public API

		#region IUpgradable implementation

		public WorkingPlaceType UpgradeWorkingPlaceType
		{
			get{ return WorkingPlaceType.UPGRADE_BUILDING; }
		}

		public int UpgradeStage
		{
			get { return Data.UpgradeStage; }
		}

		/// <summary>
		/// Records the new stage first and then applies each bonus in list order.
		/// </summary>
		public void ApplyBoni(VOUpgrade upgrade)
		{
			Data.UpgradeStage = upgrade.Template.Stage;

			foreach( var bonus in upgrade.Template.UpgradeBoni )
			{
				ApplyBonus( bonus );
			}
		}

		void ApplyBonus( VOUpgradeBonusTemplate bonus )
		{
			// Unlocks up to Amount locked upgrade slots in list order. With Amount 2 and three
			// locked upgrade slots, the first two are unlocked and the loop stops. The (int) cast
			// drops any fraction.
			if( bonus.Type == UpgradeType.PRODUCTION_SLOT )
			{
				var amount = (int)bonus.Amount;
				foreach( var slot in Data.production_slots )
				{
					if( slot.Locked && slot.Type == ProductionSlotType.Upgrade )
					{
						slot.Locked = false;
						amount--;
					}

					if( amount == 0 )
						break;
				}
			}
			else if( bonus.Type == UpgradeType.PRODUCTION_CAP )
			{
				// The cap is building-wide, so every slot is reset to it. For example, 10 + 5
				// gives each slot 15.
				Data.MaxProduction += (int)bonus.Amount;
				foreach( var slot in Data.production_slots )
				{
					slot.MaxProduction = Data.MaxProduction;
				}
			}
			else if( bonus.Type == UpgradeType.ENERGY_CAP )
			{
				var energyService = ServiceLocator.Instance.GetService<IEnergyProvider>();
				var energyInfo = energyService.EnergyInfo;
				// Energy is global: current energy is kept while the maximum grows by the bonus
				// amount.
				energyService.UpdateEnergy( new EnergyInfo() { Energy = energyInfo.Energy, MaxEnergy = energyInfo.MaxEnergy + bonus.Amount } );
			}
			else if (bonus.Type == UpgradeType.EXPERIENCE_FACTOR)
			{
				// Replaces the factor rather than adding to it, then pushes it to every employee
				// listed in this building's family info.
				Data.ExperienceFactor = bonus.Amount;

				if (Owner.HasModule<LivingPlaceModule>()
					&& data.FamilyInfo != null)
				{
					var employeesWhoLiveHere = ServiceLocator.Instance.GetService<IEmployeeManager>().GetEmployees()
					.Where(e => Data.FamilyInfo.Employees.Contains(e.Id))
					.ToList();

					foreach (var employee in employeesWhoLiveHere)
					{
						employee.SetXPFactor(Data.ExperienceFactor);
					}
				}
			}
		}
		#endregion
		#region IRemovable implementation

		/// <summary>
		/// Checks run in order. An active upgrade blocks removal of any building. Production and
		/// repair buildings need a slot that is neither started nor planned. Population buildings
		/// must be empty and the user's evo level must exceed 1. Event buildings are blocked only
		/// while an event runs, and any type not listed is never removable.
		/// </summary>
		public bool Removable()
		{
			if( Owner.HasModule<UpgradeModule>() && Owner.GetModule<UpgradeModule>().Active )
				return false;
			
			if( Template.building_type == BuildingType.PRODUCTION )
				return !(Owner.GetModule<ProductionEntityModule>().ProductionSlot.Started || Owner.GetModule<ProductionEntityModule>().ProductionSlot.Planned);
			if( Template.building_type == BuildingType.POPULATION )
				return Owner.GetModule<LivingPlaceModule>().IsEmpty() && ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel > 1; 
			if( Template.building_type == BuildingType.STORAGE )
				return true;
			if( Template.building_type == BuildingType.FOODSTORAGE )
				return true;
			if( Template.building_type == BuildingType.REPAIR )
				return !(Owner.GetModule<RepairEntityModule>().RepairSlot.Started || Owner.GetModule<RepairEntityModule>().RepairSlot.Planned);
			if (Template.building_type == BuildingType.EVENTBUILDING)
			{
				if (Owner.HasModule<EventBuildingModule>() && Owner.GetModule<EventBuildingModule>().IsEventRunning)
					return false;
				return true;
			}

			return false;
		}
		#endregion
	}

	/// <summary>
	/// Typed string enumeration. Every instance is created once in the static constructor and kept
	/// in _types, keyed by its string.
	/// </summary>
	[System.Serializable]
	public class BuildingType
	{
		public string TypeString { get; private set; }
		private static readonly System.Collections.Generic.Dictionary<string, BuildingType> _types;
		
		public static BuildingType PRODUCTION { get; private set; }
		public static BuildingType RESEARCH { get; private set; }
		public static BuildingType GATHERING { get; private set; }
		public static BuildingType HOUSE { get; private set; }
		public static BuildingType EXTENSION { get; private set; }
		public static BuildingType STORAGE { get; private set; }
		public static BuildingType POPULATION { get; private set; }
		public static BuildingType OTHER { get; private set; }
		public static BuildingType FOODSTORAGE { get; private set; }
		public static BuildingType EVENTBUILDING { get; private set; }
		public static BuildingType REPAIR { get; private set; }

		public static BuildingType CAVE { get; private set; }
		
		static BuildingType()
		{
			_types = new System.Collections.Generic.Dictionary<string, BuildingType>();
			
			PRODUCTION = Add("production");
			RESEARCH = Add("research");
			GATHERING = Add("gathering");
			HOUSE = Add("house");
			EXTENSION = Add("extension");
			OTHER = Add("other");
			POPULATION = Add("population");
			STORAGE = Add("storage");
			FOODSTORAGE = Add("foodstorage");
			EVENTBUILDING = Add("eventbuilding");
			REPAIR = Add("repair");

			CAVE = Add("cave");
		}
		
		private BuildingType(string type)
		{
			TypeString = type;
		}
		
		protected static BuildingType Add(string type)
		{
			var building = new BuildingType(type);
			// Dictionary.Add throws ArgumentException on a repeated key, so each type string can
			// be registered only once.
			_types.Add(type, building);
			return building;
		}
		
		/// <summary>
		/// Two types are equal when their strings match, regardless of which instance holds them.
		/// </summary>
		public override bool Equals (object obj)
		{
			if(obj is BuildingType)
			{
				var res = (BuildingType)obj;
				if(res.TypeString != null)
					if(res.TypeString.Equals(TypeString))
						return true;
			}
			return false;
		}
		
		public override int GetHashCode ()
		{
			return TypeString.GetHashCode();
		}
		
		/// <summary>
		/// Lets a plain string be used as a BuildingType. An unregistered string throws
		/// InvalidCastException instead of returning null.
		/// </summary>
		public static implicit operator BuildingType(string s)
		{
			if(_types.ContainsKey(s))
				return _types[s];
			
			throw new System.InvalidCastException("Cannot cast " + s + " to BuildingType: no type found for " + s);
		}
		
		/// <summary>
		/// Returns false whenever either side is null, so != returns true in that case.
		/// </summary>
		public static bool operator == (BuildingType a, BuildingType b)
		{
			if(System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
				return false;
			
			return a.Equals(b);
		}
		
		/// <summary>
		/// An unknown string throws rather than comparing unequal. For example, type == "farm"
		/// throws InvalidCastException.
		/// </summary>
		public static bool operator == (BuildingType a, string b)
		{
			if(System.Object.ReferenceEquals(a, null) || b == null)
				return false;
			
			if(!_types.ContainsKey(b))
				throw new System.InvalidCastException("Cannot cast " + b + " to BuildingType: no type found for " + b);
			
			return a.Equals(_types[b]);
		}
		
		public static bool operator != (BuildingType a, BuildingType b)
		{
			return !(a == b);
		}
		
		public static bool operator != (BuildingType a, string b)
		{
			return !(a == b);
		}
	}
	
	public class BuildingTypeConverter : Newtonsoft.Json.JsonConverter
	{
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
		{
			writer.WriteValue(((BuildingType)value).TypeString);
		}
		
		/// <summary>
		/// Only string tokens are converted, through the implicit cast, so unknown names throw. Any
		/// other token, such as a JSON null, yields null.
		/// </summary>
		public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			if(reader.TokenType == Newtonsoft.Json.JsonToken.String)
			{
				string val = (string)reader.Value;
				return (BuildingType)val; //needed because of the aboves implicit cast operator
			}
			return null;
		}
		
		public override bool CanConvert(System.Type objectType)
		{
			return typeof(BuildingType) == objectType;
		}
	}
}

/*
 * Creates one employee of type Born at the spawning cell through the base create command, then
 * ties it to its family. It lowers the own park's CurrentPopulation by one and records the parents
 * in life phase 3. It also sets the living place, adds the family's baby skill points, and adds
 * the new id to the family. Finally it clears the baby completion time and the building's baby
 * name id. While the transfer data is built, it adds the building id and asks the living place
 * info panel to hide. When the command is added, the "babies_born" statistic goes up by 1.
 */
namespace GalsaNia.Quatatia.Modules.Family
{
	using System.Collections.Generic;
	using System.Linq;
	using Core.Game;
	using Core.Game.Entities;
	using Core.Service;
	using Employees;
	using Employees.Commands;
	using Info;
	using Mongo;
	using Park;
	using Statistics;

	public class BirthBabyCommand : CreateEmployeeCommand
	{
		private VOFamilyInfo _family;
		private GameEntity _livingPlace;

		public BirthBabyCommand(VOFamilyInfo family, Cell spawningCell, GameEntity livingPlace) : base(1, WorkerType.Born, family)
		{
			SpawnAtCell = spawningCell;

			_family = family;
			_livingPlace = livingPlace;
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();

			ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.ParkData.CurrentPopulation--;

			// add the parents ids
			foreach (var parentId in _family.Employees)
			{
				var parent = _employeeManager.GetEmployee(parentId);
				// Family members in any other life phase, such as earlier children, are not
				// recorded as parents.
				if (parent.LifePhase == 3)
				{
					_newEmployee.Parents.Add(parentId);
				}
			}

			_newEmployee.LivingPlaceId = _family.BuildingInstanceId;

			// Both values grow by the same amount so the spendable points and the lifetime total
			// stay in step.
			_newEmployee.Experience.Points += _family.BabySkillPoints;
			_newEmployee.Experience.PointsTotal += _family.BabySkillPoints;

			_family.BabyCompletionTime = null;
			_family.Employees.Add(_newEmployee.id);
			// The building is matched by comparing each provider's Id with the family's building
			// instance id cast to string. When no building matches, the exception is thrown after
			// the changes above have already been made.
			var buildingEntity = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Id == (string)_family.BuildingInstanceId);
			if (buildingEntity == null)
			{
				throw new System.Exception("Tried to create baby in building that does not exist");
			}
			var building = buildingEntity.GetModule<BuildingDataProvider>();
			building.Data.FamilyInfo.BabyNameId = null;
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);

			data.Add("building_instance_id", _family.BuildingInstanceId);

			// Publishing here means the living place panel closes at the point when the command's
			// data is serialized, not when it executes.
			_messageBus.Publish(new HideIngameInfoMessage(this, typeof(Family.Scripts.LivingPlaceIngameInfo), _livingPlace, true));
		}

		protected override void OnCommandAdded()
		{
			base.OnCommandAdded();

			ServiceLocator.Instance.GetService<IStatistics>().IncrementStat("babies_born", 1);
		}

		public override string CommandName 
		{
			get { return "birthBaby"; }
		}
	}
}

/*
 * Moves employees into a building's family. For each employee, it removes them from their previous
 * house's family list, adds them to the target building, and sets their living place and
 * experience bonus factor. It then records their id and plays the happy reaction. One message is
 * published after all employees are handled. The transfer data sends the recorded ids together
 * with the building id, and those ids are gathered only during ExecuteCommand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Family
{
    public class AssignToLivingPlaceCommand : AbstractCommand
    {
        protected BuildingDataProvider _building;
        protected IEnumerable<EmployeeDataProvider> _employees;
        private  List<MongoId> _employeeIds;

        public AssignToLivingPlaceCommand(EmployeeDataProvider employee, BuildingDataProvider building)
            : this(new [] { employee }, building)
        {
        }

        /// <summary>
        /// Protected so that subclasses can move several employees at once; the public constructor
        /// wraps a single employee in a one-element array.
        /// </summary>
        protected AssignToLivingPlaceCommand (IEnumerable<EmployeeDataProvider> employees, BuildingDataProvider building)
        {
            _employees = employees;
            _building = building;
            _employeeIds = new List<MongoId>();
        }

        protected override void ExecuteCommand ()
        {

            // Only buildings of the player's own instance are searched, so any previous living
            // place has to be one of them.
            var buildingEntities = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);

            List<BuildingDataProvider> houses = new List<BuildingDataProvider>();
            foreach (var each in buildingEntities)
            {
                var house = each.GetModule<BuildingDataProvider>();
                if (house != null)
                {
                    houses.Add(house);
                }
            }

            foreach (var employee in _employees)
            {
                // The previous house must appear in the list built above, because oldHouse is used
                // without a null check. Reassigning to the same building removes the id and then
                // adds it again, so it is not listed twice.
                if (employee.Data.LivingPlaceId != null)
                {
                    var oldHouse = houses.FirstOrDefault(b =>
                    {
                        return b.Id == employee.Data.LivingPlaceId;
                    });
                    oldHouse.Data.FamilyInfo.Employees.Remove(employee.Id);
                    employee.Data.Experience.BonusFactor = 1;
                }

                _building.Data.FamilyInfo.Employees.Add(employee.Id);
                employee.Data.LivingPlaceId = (_building.Id);
                // Takes the building's own ExperienceFactor when it is above 0, and the template's
                // bonus_factor otherwise. For example, an ExperienceFactor of 0 with a
                // bonus_factor of 1.5 gives 1.5.
                employee.Data.Experience.BonusFactor = (_building.Data.ExperienceFactor > 0 ? _building.Data.ExperienceFactor : _building.Template.bonus_factor);

                _employeeIds.Add(employee.Id);
                employee.PlayHappy();
            }
            _messageBus.Publish(new EmployeeAssignedToLivingPlaceMessage(this));
        }


        protected override void AddTransferData (Dictionary<string, object> data)
        {
            // The list passed here is the one ExecuteCommand fills, one id for each employee
            // handled.
            data.Add("employee_ids", _employeeIds);
            data.Add("building_instance_id", _building.Id);
        }

        public override string CommandName {
            get {
                return "assignToLivingPlace";
            }
        }
    }
}

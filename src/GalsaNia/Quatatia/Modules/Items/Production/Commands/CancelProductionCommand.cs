/*
 * Cancels production in one slot. It unassigns every employee from the matching working place
 * module on the entity, clears all of the slot's production state and potion ids, and publishes a
 * cancel message. The slot id, building id and the employees' returned work times are sent as
 * transfer data.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Mongo;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{

    public class CancelProductionCommand : AbstractCommand
    {
        private IProductionSlot _slot;
        private GameEntity _entity;
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public CancelProductionCommand(IProductionSlot slot, GameEntity entity)
        {
            _slot = slot;
            _entity = entity;
        }

        protected override void ExecuteCommand()
        {
            var module = _entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => (MongoId)m.WorkingPlaceId == (string)_slot.Id);
            // The work times are kept only for AddTransferData, so the command has to execute
            // before its data is built.
            _workTimes = _employeeManager.UnassignAll(module.CurrentAssignedEmployees);

            _slot.ProductConversion = null;
            _slot.ProductConversionId = null;
            _slot.CompletionTime = null;
            _slot.Quantity = 0;
            _slot.Started = false;
            _slot.Planned = false;
            _slot.PotionIds = null;

			_messageBus.Publish(new ProductionCanceledMessage(this, _slot));
        }

        public override string CommandName
        {
            get
            {
                return "cancelProduction";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("slot_id", _slot.Id);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            data.Add("work_times", _workTimes);
        }

    }
}

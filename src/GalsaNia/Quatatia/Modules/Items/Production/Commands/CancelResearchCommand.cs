/*
 * Cancels the research that is running or planned in one research slot of a building entity. It
 * finds the working-place module whose WorkingPlaceId matches the slot's Id and unassigns all of
 * that module's employees. It then resets the slot, refreshes the entity's next finishable slot
 * and hides the research info panel. The work times returned by the unassignment are kept so
 * AddTransferData can send them along with the slot and building ids.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Research;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands
{
    public class CancelResearchCommand : AbstractCommand
    {
        private IResearchSlot _slot;
        private GameEntity _entity;
        /// <summary>
        /// Set only in ExecuteCommand; AddTransferData sends whatever this holds at the moment it
        /// runs.
        /// </summary>
        private System.Collections.Generic.IEnumerable<EmployeeWorkTime> _workTimes;
        
        public CancelResearchCommand (IResearchSlot slot, GameEntity entity)
        {
            _slot = slot;
            _entity = entity;
        }
        
        protected override void ExecuteCommand()
        {
            var module = _entity.GetModules<WorkingPlaceAssignmentModule>().FirstOrDefault(m => m.WorkingPlaceId == _slot.Id);
            
            _workTimes = _employeeManager.UnassignAll(module.CurrentAssignedEmployees);
            
            _slot.Research = null;
            _slot.CompletionTime = null;
            _slot.Started = false;
            _slot.Planned = false;
            // The slot is cleared before this refresh so the recalculation no longer counts it.
            var entityModule = _entity.GetModule<ResearchEntityModule>();
            if (entityModule != null)
            {
                entityModule.RefreshNextFinishableSlot();
            }
	        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(ResearchIngameInfo), _entity, true));
        }

        public override string CommandName
        {
            get { return "cancelResearch"; }
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("slot_id", _slot.Id);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            data.Add("work_times", _workTimes);
        }
    }
}

/*
 * Closes out a finished research on a slot and reports it to the server. ExecuteCommand finds the
 * building's working-place module for the slot, unassigns its employees, announces the finished
 * research, resets the slot's timing and flags, and hides the research info on the building.
 * OnCommandAdded records a statistic and grants the research's rewards, then clears the slot's
 * research. AddTransferData sends the slot, building and the employee work times captured during
 * ExecuteCommand.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Research.Commands;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Production.Commands {

    /// <summary>
    /// Finish a given Research on a Slot.
    /// 
    /// Cancels the timer for Research Slot.
    /// Unassigns Workers.
    /// Notifies others that the research is finished.
    /// </summary>
    public class FinishResearchCommand : AbstractCommand {

        private Research.IResearchSlot _slot;
        private GameEntity _entity;

        /// <summary>
        /// Work times returned when the employees are unassigned; set only in ExecuteCommand and
        /// uploaded as "work_times".
        /// </summary>
        private IEnumerable<EmployeeWorkTime> _workTimes;

        public FinishResearchCommand(Research.IResearchSlot slot, GameEntity entity) {
            _slot = slot;
            _entity = entity;
        }

        protected override void ExecuteCommand() {
            // Picks the first working-place module on the entity whose WorkingPlaceId, cast to
            // string, equals the slot id.
            Employees.WorkingPlaceAssignmentModule workingPlace = _entity.GetModules<Employees.WorkingPlaceAssignmentModule>().FirstOrDefault(m => (string)m.WorkingPlaceId == _slot.Id);
            _workTimes = _employeeManager.UnassignAll(workingPlace.CurrentAssignedEmployees);

            // Notify others that the research was finished
            _messageBus.Publish(new ResearchFinishedMessage(this, _slot.ResearchId));

            // Clears the completion time and both flags so the slot is no longer counted as
            // started or planned.
            _slot.CompletionTime = null;
            _slot.Started = false;
            _slot.Planned = false;

            // Hides the ResearchIngameInfo shown for this entity.
            _messageBus.Publish(new HideIngameInfoMessage(this, typeof(ResearchIngameInfo), _entity, true));



        }

        protected override void OnCommandAdded() {
            base.OnCommandAdded();

            // The stat key is the research id plus "_researched", so research id "abc" increments
            // "abc_researched" by 1.
            ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(_slot.ResearchId + "_researched", 1);
            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(_slot.Research.Rewards.ToList());

            // These are cleared only after the stat and rewards above, because both read
            // ResearchId and Research.
            _slot.Research = null;
            _slot.ResearchId = null;
        }

        public override string CommandName {
            get {
                return "finishResearch";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("slot_id", _slot.Id);
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            data.Add("work_times", _workTimes);
        }
    }
}

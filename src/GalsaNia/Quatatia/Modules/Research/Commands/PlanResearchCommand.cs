using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Info;

namespace GalsaNia.Quatatia.Modules.Research.Commands {
	/// <summary>
	/// A command that assigns the Research on the slot 
	/// and sets all flags accordingly.
	/// </summary>
	public class PlanResearchCommand : AbstractCommand
	{
        private IResearchSlot _slot;
		private IResearch _research;
		/// <summary>
		/// Building used only as the target of the info overlay shown once planning is done.
		/// </summary>
		private GalsaNia.Core.Game.Entities.GameEntity _building;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="slot">The research slot</param>
        /// <param name="research">The research</param>
		public PlanResearchCommand(IResearchSlot slot, IResearch research, GalsaNia.Core.Game.Entities.GameEntity building) {
			_slot = slot;
            _research = research;
			_building = building;
        }

		/// <inheritdoc/>
		protected override void ExecuteCommand() {

            // Both the object and its id are stored; StartResearchCommand and
            // FinishResearchCommand read the id for statistics and messages.
            _slot.Research = _research;
			_slot.ResearchId = _research.Id;
			// Planned without Started: no goods are spent and no timer runs yet.
			_slot.Planned = true;

			// Shown here and hidden by FinishResearchCommand, which targets the same building
			// entity.
			_messageBus.Publish(new ShowIngameInfoMessage(this, typeof(ResearchIngameInfo), _building));
		}

		/// <inheritdoc/>
		protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("slot_id", _slot.Id);
            data.Add("research_id", _research.Id);
			data.Add("building_instance_id", _slot.BuildingInstanceId);
		} 

        /// <inheritdoc/>
		public override string CommandName {
			get {
				return "planResearch";
			}
		}
	}
}

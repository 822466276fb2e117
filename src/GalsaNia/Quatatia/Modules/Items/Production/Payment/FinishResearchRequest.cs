using System.Collections.Generic;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Items.Production.Payment {
    /// <summary>
    /// The descriptor for a request for finishing the research of one item in gems.
    /// </summary>
    public class FinishResearchRequest : BasePaymentRequest<FinishResearchRequest> {
        /// <summary>
        /// The "option" description for requesting acceleration in gems.
        /// </summary>
        public const string BUY_OPTION = "finish_research_base";

        private IResearchSlot _slot;

        /// <summary>
        /// Constructs request.
        /// </summary>
        /// <param name="price">The price to finish the item.</param>
        /// <param name="slot">The slot that contains the research to finish.</param>
        public FinishResearchRequest(IPrice price, IResearchSlot slot) : base(price, 1) {
            // The second base argument is a fixed quantity of one: a single research is finished
            // per purchase.
            _slot = slot;
        }

        protected override void OnValidatePriceSuccess() {
            base.OnValidatePriceSuccess();
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            // Setting the completion time to now makes the research count as due at once; actual
            // completion is left to the finish command.
            _slot.CompletionTime = EpochTime.NOW();
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
            // Server side identifies the slot by building instance plus slot id, matching the
            // other research commands.
            data.Add("building_instance_id", _slot.BuildingInstanceId);
            data.Add("slot_id", _slot.Id);
        }

        /// <summary>
        /// The command value uploaded to the server.
        /// </summary>
        public override string CommandName {
            get {
                // Distinct from "finishResearch": this name marks the paid acceleration, not the
                // completion itself.
                return "buyFinishResearch";
            }
        }
    }
}

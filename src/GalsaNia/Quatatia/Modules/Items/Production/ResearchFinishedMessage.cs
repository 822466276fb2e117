/*
 * Carries the id of a finished research, along with its sender, to message-bus subscribers;
 * FinishResearchCommand publishes it after unassigning the slot's workers.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Items.Production {
    public class ResearchFinishedMessage : MessageBase {

        // identity data
        private MongoId _researchId;

        // Constructors ----------------------------------------------------------
        public ResearchFinishedMessage(object sender, MongoId researchId) : base(sender) {
            _researchId = researchId;
        }

        // Properties ------------------------------------------------------------
        public MongoId ResearchId {
            get { return _researchId; }
            set { _researchId = value; }
        }
    }
}

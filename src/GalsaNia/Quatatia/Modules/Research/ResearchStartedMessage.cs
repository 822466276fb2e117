using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Research {
    /// <summary>
    /// Message to be dispatched when research is started.
    /// </summary>
    public class ResearchStartedMessage : MessageBase {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sender">The sender of this message</param>
        public ResearchStartedMessage(object sender, IResearchSlot slot) : base(sender) {
            // Holds the slot object itself, not a copy of its state, so receivers see later
            // changes to the slot.
            Slot = slot;
        }
        /// <summary>
        /// The slot the research is started in.
        /// </summary>
        public IResearchSlot Slot { get; private set; }
    }
}

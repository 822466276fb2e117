/*
 * Bus message that carries a food-need flag's previous and current boolean values, with its
 * sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Needs.Messages {
	public class FoodNeedChangedMessage : MessageBase {
		public bool Old { get; private set; }

		public bool New { get; private set; }

		public FoodNeedChangedMessage(object sender, bool old, bool @new) : base(sender) {
			Old = old;
			New = @new;
		}
	}
}

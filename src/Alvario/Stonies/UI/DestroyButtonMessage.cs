/*
 * Bus message that asks the action-button list to remove the first button of the named kind.
 */
using GalsaNia.Core.Messages;

namespace Alvario.Stonies.UI
{
	public class DestroyButtonMessage : MessageBase
	{
		public enum Button
		{
			Starterpack,
			FirstPayment,
			PrimeDayOfferButton
		}
		
		public readonly Button ButtonToDestroy;

		public DestroyButtonMessage(object sender, Button buttonToDestroy) : base(sender)
		{
			this.ButtonToDestroy = buttonToDestroy;
		}
	}
}

/*
 * Sender-only bus message that FoodManager publishes after the spoilage pass of each simulation
 * step.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public class FoodSpoilageChangedMessage : MessageBase
    {
        public FoodSpoilageChangedMessage(object sender) : base(sender)
        {
        }
    }
}

/*
 * Sender-only message that FoodManager publishes after a refill reward has set current food to the
 * maximum.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    public class RefillFoodMessage : MessageBase
    {
        public RefillFoodMessage(object sender) : base(sender)
        {
        }
    }
}

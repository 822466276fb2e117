/*
 * Bus message that carries nothing but its sender, so subscribers learn only that it was sent.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Food.Messages
{
    public class FoodConvertedMessage : MessageBase
    {
        public FoodConvertedMessage(object sender) : base(sender)
        {
        }
    }
}

/*
 * Message carrying only its sender, used to announce that a family started.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Family
{
    public class FamilyStartedMessage : MessageBase
    {

        public FamilyStartedMessage(object sender)
            : base(sender)
        {
        }
    }
}

/*
 * Message that carries the FieldDataProvider that sent it, exposed again as the typed Field
 * property.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Park;

namespace GalsaNia.Quatatia.Modules.Agriculture.Messages
{
    public class SeedAddedToFieldMessage : MessageBase
    {
        public SeedAddedToFieldMessage(FieldDataProvider sender) : base(sender)
        {
            Field = sender;
        }

        public FieldDataProvider Field { get; private set; }
    }
}

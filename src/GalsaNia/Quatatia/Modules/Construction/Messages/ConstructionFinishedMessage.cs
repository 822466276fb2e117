/*
 * Bus message saying that a construction finished; it carries the construction's id as a string
 * and the sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Construction.Messages
{
    public class ConstructionFinishedMessage : MessageBase
    {
        public ConstructionFinishedMessage(object sender, string id) : base(sender)
        {
            Id = id;
        }

        public string Id { get; set; }
    }
}

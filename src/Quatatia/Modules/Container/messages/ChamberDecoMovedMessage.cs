/*
 * Bus message that DecoStorageChamberModule publishes after a stored decoration has been removed
 * from its chamber.
 */
using GalsaNia.Core.Messages;
namespace Quatatia.Modules.Container.messages
{
    public class ChamberDecoMovedMessage : MessageBase
    {
        public ChamberDecoMovedMessage(object sender) : base (sender)
        { }
    }
}

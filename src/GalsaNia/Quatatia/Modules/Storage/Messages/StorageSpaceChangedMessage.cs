/*
 * Message carrying the previous and new storage of a change. Both are readonly and set once by the
 * constructor.
 */
namespace GalsaNia.Quatatia.Modules.Storage.Messages
{
    using GalsaNia.Core.Messages;

    public class StorageSpaceChangedMessage : MessageBase
    {
        public readonly IStorage Old;
        public readonly IStorage New;

        public StorageSpaceChangedMessage(object sender, IStorage old, IStorage @new) : base(sender)
        {
            Old = old;
            New = @new;
        }
    }

}

/*
 * Carries a sprite name to message bus subscribers.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Resources
{
    public class ResourceMessage : MessageBase
    {
        public ResourceMessage(object sender, string spriteName) : base(sender)
        {
            SpriteName = spriteName;
        }

        public string SpriteName { get; private set; }

        public GameEntity Entity { get; private set; }
    }
}

/*
 * Registry of loaded audio clips keyed by name. Each added clip is announced on the message bus.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
    public class SoundRepository : Definitions<string, AudioClip>
    {
        private IMessageBus _messageBus;

        public SoundRepository(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        internal void Add(string p, AudioClip sound)
        {
            AddDefinition(p, sound);
            // The ResourceMessage is published after the definition is stored, so listeners can
            // look the clip up right away.
            _messageBus.Publish(new ResourceMessage(this, p));
        }
    }
}

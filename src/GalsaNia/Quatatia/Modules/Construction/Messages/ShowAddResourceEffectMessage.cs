/*
 * Message asking for an add-resource effect; it carries the sprite to show and the target
 * position, both fixed when the message is created.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Construction.Messages
{
    public class ShowAddResourceEffectMessage : MessageBase
    {
        public ShowAddResourceEffectMessage(object sender, Sprite sprite, Vector3 targetPos) : base(sender)
        {
            this.Sprite = sprite;
            TargetPos = targetPos;
        }

        public Sprite Sprite { get; private set; }

        public Vector3 TargetPos { get; private set; }
    }
}

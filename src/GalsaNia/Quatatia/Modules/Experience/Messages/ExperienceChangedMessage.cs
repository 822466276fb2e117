/*
 * Published after an entity's experience changes, carrying the owner plus old and new values;
 * ExperienceModule passes a fixed snapshot as the old value and its live VOExperience as the new
 * one.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Experience.Messages
{
    public class ExperienceChangedMessage : MessageBase
    {
        public ExperienceChangedMessage(
            object sender,
            GameEntity owner,
            IExperienceInfo oldValue,
            IExperienceInfo newValue
        ) : base(sender)
        {
            Owner = owner;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public GameEntity Owner
        {
            get; private set;
        }

        public IExperienceInfo OldValue
        {
            get; private set;
        }

        public IExperienceInfo NewValue
        {
            get; private set;
        }
    }
}

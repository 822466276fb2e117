/*
 * Published when potion targeting ends; PotionEffectOverlay then stops its particle systems.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class PotionEffectInputModeEndedMessage : MessageBase
    {
        public PotionEffectInputModeEndedMessage(object sender) : base(sender) {}
    }
}

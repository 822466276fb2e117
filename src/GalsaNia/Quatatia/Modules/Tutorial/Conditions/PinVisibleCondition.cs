/*
 * Counts pins of one configured type being shown: each ShowPinMessage whose config pin type equals
 * the type parameter adds one to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Pins;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PinVisibleCondition : TutorialCondition
    {
        private string _pinType;

        public PinVisibleCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            if (param.GetAttribute("name", string.Empty) == "type")
            {
                _pinType = param.GetAttribute("value", string.Empty);
            }
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<ShowPinMessage>(OnShowPin));
        }
        
        protected override void Deinit()
        {
        }

        private void OnShowPin( ShowPinMessage msg )
        {
            // The comparison is an exact, case-sensitive string match; without a type parameter
            // _pinType stays null and only a config with a null pin type matches.
            if (msg.Config.PinType == _pinType)
            {
                Progress++;
            }
        }
    }
}

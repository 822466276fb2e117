/*
 * Counts clicks on pins of one type: each PinClickedMessage whose pin type equals the type
 * parameter adds one to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PinClickedCondition : TutorialCondition
    {
        private string _pinType;

        public PinClickedCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            if (param.GetAttribute("name", string.Empty) == "type")
            {
                _pinType = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PinClickedMessage>(OnPinClicked));
        }

        protected override void Deinit()
        {
        }

        private void OnPinClicked(PinClickedMessage msg)
        {
            // The comparison is an exact, case-sensitive string match; without a type parameter
            // _pinType stays null and only a null pin type matches.
            if (msg.PinType == _pinType)
            {
                Progress++;
            }
        }
    }
}

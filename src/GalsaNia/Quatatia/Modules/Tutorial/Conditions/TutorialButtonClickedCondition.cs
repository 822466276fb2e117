/*
 * Counts clicks on tutorial buttons that match a configured id and an optional sub-id. The
 * condition is fulfilled once the count reaches the configured amount, or after one click by
 * default.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialButtonClickedCondition : TutorialCondition
    {
        private string _id;
        private string _subId;

        public TutorialButtonClickedCondition(int id, IMessageBus bus) : base(id, bus)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "id")
            {
                _id = param.GetAttribute("value", string.Empty);
            }
            
            if (param.GetAttribute("name", string.Empty) == "subId")
            {
                _subId = param.GetAttribute("value", string.Empty);
            }
            
            // The amount replaces the target, so an amount of 3 needs three matching clicks.
            // Int32.Parse throws on a value that is not numeric.
            if (param.GetAttribute("name", string.Empty) == "amount")
            {
                _target = Int32.Parse(param.GetAttribute("value", string.Empty));
            }
        }

        /// <summary>
        /// The id must match exactly. An empty or unset sub-id accepts any button sub-id; otherwise
        /// the button's current SubId value must be equal to it.
        /// </summary>
        protected virtual bool Matches(TutorialButton button)
        {
            if (_id == button.Id)
            {
                if (string.IsNullOrEmpty(_subId) || _subId == (string) button.SubId.Get())
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Init()
        {
            // The token is registered so that the base class disposes the subscription once the
            // condition is fulfilled.
            Subscribed(_bus.Subscribe<TutorialButtonClickedMessage>(OnTutButtonClicked));
        }

        protected override void Deinit()
        {
        }

        private void OnTutButtonClicked(TutorialButtonClickedMessage msg)
        {
            if (Matches(msg.Button))
            {
                Progress++;
            }
        }
    }
}

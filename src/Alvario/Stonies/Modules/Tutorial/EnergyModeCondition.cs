/*
 * Fulfils when the current input mode matches the expectation: UseEnergyInputMode when enabled is
 * true, or any other mode when it is false.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Modules.Energy;

namespace Alvario.Stonies.Modules.Tutorial
{
    class EnergyModeCondition : TutorialCondition
    {
        private bool _enabled;
        private string _id;

        public EnergyModeCondition(int id, IMessageBus bus) : base(id, bus)
        {
        }

        /// <summary>
        /// Each call handles one name and value pair. bool.Parse accepts only true or false in any
        /// case and throws on anything else.
        /// </summary>
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "enabled")
            {
                _enabled = bool.Parse(param.GetAttribute("value", string.Empty));
            }

            if (param.GetAttribute("name", string.Empty) == "id")
            {
                _id = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            // The mode is checked only once, at activation, and nothing is subscribed. With the
            // default target of 1, the condition is either fulfilled here or never advanced by
            // this class.
            IInputMode mode = ServiceLocator.Instance.GetService<IInputManager>().GetCurrentInputMode();
            if(_enabled)
            {
                if(mode is UseEnergyInputMode)
                {
                    Progress++;
                }
            }
            else
            {
                if (!(mode is UseEnergyInputMode))
                {
                    Progress++;
                }
            }
        }

        protected override void Deinit()
        {
        }
    }
}

/*
 * Advances each time a WindowClosedMessage arrives whose window type name equals the configured
 * window parameter, fulfilling at the default target of one.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Navigator.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class WindowClosedCondition : TutorialCondition
    {
        private string _windowType;

        public WindowClosedCondition(int id, IMessageBus bus) : base(id, bus)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "window")
            {
                _windowType = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<WindowClosedMessage>(OnWindowClosed));
        }

        protected override void Deinit()
        {
        }

        private void OnWindowClosed(WindowClosedMessage msg)
        {
            // This is an exact, case-sensitive comparison. Without a window parameter the field
            // stays null and matches no non-null name.
            if (msg.WindowType.Name == _windowType)
            {
                Progress++;
            }
        }
    }
}

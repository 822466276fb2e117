/*
 * Counts closing popups, filtered by the popup parameter, which is matched against the Name of the
 * closed popup's type; each match adds one to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PopupClosedCondition : TutorialCondition
    {
        private string _popupType;

        public PopupClosedCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "popup")
            {
                _popupType = param.GetAttribute("value", string.Empty);
            }
        }


        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));
        }
        
        protected override void Deinit()
        {
        }

        private void OnPopupClosed( PopupClosedMessage msg )
        {
            // A missing or empty popup parameter matches every popup, so in that case any close
            // counts; otherwise the name must match exactly, including case.
            if (msg.PopupType.Name == _popupType || string.IsNullOrEmpty(_popupType))
            {
                Progress++;
            }
        }
    }
}

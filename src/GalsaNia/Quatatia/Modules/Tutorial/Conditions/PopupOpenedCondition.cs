/*
 * Counts opening popups, filtered by the popup parameter, which is matched against the Name of the
 * opened popup's type; each match adds one to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using System;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    internal class PopupOpenedCondition : TutorialCondition
    {
        private string _popupType;

        public PopupOpenedCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            if (param.GetAttribute("name", string.Empty) == "popup")
            {
                _popupType = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PopupOpenedMessage>(OnPopupOpened));
        }

        protected override void Deinit()
        {
        }

        private void OnPopupOpened(PopupOpenedMessage msg)
        {
            // A missing or empty popup parameter matches every popup, so in that case any opening
            // counts; otherwise the name must match exactly, including case.
            if (msg.PopupType.Name == _popupType || string.IsNullOrEmpty(_popupType))
            {
                Progress++;
            }
        }
    }
}

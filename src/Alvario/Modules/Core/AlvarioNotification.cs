using System;

namespace Alvario.Modules.Core
{
    // A local notification of the device, shown at FireDateTime; RequestCode tells it apart.
    public class AlvarioNotification
    {
        public string ActionButtonText { get; set; }

        public string NotificationText { get; set; }

        public DateTime FireDateTime { get; set; }

        public uint RequestCode { get; set; }

        public bool Vibrate { get; set; }

        public bool ShowLight { get; set; }
    }
}

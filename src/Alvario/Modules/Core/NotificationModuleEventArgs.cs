/*
 * Carries no data; NotificationModule raises it when asked to schedule null.
 */
using System;

namespace Alvario.Modules.Core
{
    public class NotificationModuleEventArgs : EventArgs
    {
    }
}

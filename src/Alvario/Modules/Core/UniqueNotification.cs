namespace Alvario.Modules.Core
{
    // A local notification of which one is scheduled at a time for its RequestCode: a new one
    // replaces the older one.
    public class UniqueNotification : AlvarioNotification
    {
    }
}

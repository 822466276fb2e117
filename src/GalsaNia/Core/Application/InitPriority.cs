namespace GalsaNia.Core.Application
{
    // A service that does not set PriorityNum uses the value of its Priority as PriorityNum, so a
    // lower value initializes earlier; services with the same PriorityNum go in order of registration.
    public enum InitPriority
    {
        InitPriorityNone,
        Immediate,
        High,
        Normal,
        Late
    }
}

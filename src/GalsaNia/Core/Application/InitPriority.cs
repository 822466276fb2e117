namespace GalsaNia.Core.Application
{
    // Ascending: a lower value initializes earlier among services with the same PriorityNum.
    // A service that does not set PriorityNum uses the value of its Priority.
    public enum InitPriority
    {
        InitPriorityNone,
        Immediate,
        High,
        Normal,
        Late
    }
}

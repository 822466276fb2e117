namespace GalsaNia.Core.Game.Entities
{
    // A placed entity in normal use has one state under several names: callers set one of them
    // (Initialized by the factories, Usable after a move, ACTIVE after building) and test another
    // (STATIC, Usable, ACTIVE), so these names share one value.
    public enum GameEntityState
    {
        Initialized,
        Usable = Initialized,
        STATIC = Initialized,
        ACTIVE = Initialized,
        Active = Initialized,
        Idle = Initialized,
        Selected,
        PLACED,
        PlaceRegular,
        PlaceMenu,
        CONSTRUCTION,
        Defining,
        Hidden,
        Inactive,
        Destructing,
        Removing
    }
}

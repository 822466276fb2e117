/*
 * States of a friend slot: filled, open or closed.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
    public enum FriendSlotState
    {
        Filled,
        Open,
        Closed
    }
}

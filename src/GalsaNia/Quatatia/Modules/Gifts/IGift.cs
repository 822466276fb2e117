/*
 * A gift with an id, an array of rewards and a day number.
 */
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    public interface IGift
    {
        string Id { get; }
        VOReward[] Rewards { get; }
        int Day { get; }
    }
}

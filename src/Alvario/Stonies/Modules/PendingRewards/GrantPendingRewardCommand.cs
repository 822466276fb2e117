using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;

namespace Alvario.Stonies.Modules.PendingRewards
{
    /// <summary>
    /// Creates the park object of a pending reward the player has placed; ConstructionId carries
    /// the id from the reward's parameters.
    /// </summary>
    public class GrantPendingRewardCommand : CreateEntityCommand
    {
        public GrantPendingRewardCommand(string name, ParkObjectDataProvider entity, string sound = null)
            : base(name, entity, sound)
        {
        }
    }
}

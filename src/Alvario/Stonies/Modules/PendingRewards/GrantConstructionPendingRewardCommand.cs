using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Park;

namespace Alvario.Stonies.Modules.PendingRewards
{
    /// <summary>
    /// Creates the construction site of a pending reward the player has placed; like a site placed
    /// from the construction window it then shows its info panel.
    /// </summary>
    public class GrantConstructionPendingRewardCommand : GrantPendingRewardCommand
    {
        public GrantConstructionPendingRewardCommand(string name, ParkObjectDataProvider entity, string sound = null)
            : base(name, entity, sound)
        {
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            ConstructionDataProvider construction = _entity as ConstructionDataProvider;
            if (construction != null)
            {
                construction.ShowIngameInfo();
            }
        }
    }
}

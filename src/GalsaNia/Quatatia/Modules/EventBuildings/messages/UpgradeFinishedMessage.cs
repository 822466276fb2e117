/*
 * Message announcing a finished upgrade; the building data provider and upgrade are optional and
 * stay null when only the sender is given.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.EventBuildings.messages
{
    public class UpgradeFinishedMessage : MessageBase
    {
        public BuildingDataProvider BuildingDataProvider;
        public VOUpgrade Upgrade;

        public UpgradeFinishedMessage(object sender, BuildingDataProvider buildingDataProvider = null, VOUpgrade upgrade = null) : base(sender)
        {
            BuildingDataProvider = buildingDataProvider;
            Upgrade = upgrade;
        }
    }
}

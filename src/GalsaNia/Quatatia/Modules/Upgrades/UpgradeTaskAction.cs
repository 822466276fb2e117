/*
 * Runs an upgrade task: it searches the current instance's buildings for one that should carry the
 * given upgrade id, opens the matching upgrade window, and moves the camera to it. A building that
 * already holds an unfinished record for the id wins. Otherwise the first building whose template
 * lists the id and that has no record for it at all is used. The building type then decides which
 * window and window action are sent on the bus, followed by a tweened focus on the building's
 * center cell.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Research.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Upgrade;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeTaskAction : ITaskAction
    {
        private string _upgradeId;
        private IMessageBus _bus;

        public UpgradeTaskAction(string upgradeId, IMessageBus bus)
        {
            _upgradeId = upgradeId;
            _bus = bus;
        }

        public void Do()
        {

            // The building list comes through the global service locator from the current
            // instance's entity manager.
            IEnumerable<GameEntity> buildings = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);

            GameEntity target = null;

            if (buildings == null)
            {
                return;
            }

            // The list is materialised once because it is walked twice, by the loop and by the
            // fallback search.
            GameEntity[] array = buildings as GameEntity[] ?? buildings.ToArray();
            foreach (GameEntity building in array)
            {
                UpgradeModule upgradeModule = building.GetModule<UpgradeModule>();
                if (upgradeModule == null)
                {
                    continue;
                }
                // Matches any record with this id that is not finished, whether it is planned,
                // started or neither.
                if (upgradeModule.CurrentUpgrades.Any(e => e.UpgradeId == _upgradeId && !e.Finished))
                {
                    target = building;
                    break;
                }
            }

            //if not already planned, use first available upgrade building
            if (target == null)
            {
                // Otherwise the first building whose template offers this id and that has never
                // had it in its list. Buildings without an UpgradeModule are skipped.
                target = array.FirstOrDefault(e => e != null && e.GetModule<BuildingDataProvider>() != null && e.GetModule<BuildingDataProvider>().Template != null && e.GetModule<BuildingDataProvider>().Template.upgrades != null && e.GetModule<BuildingDataProvider>().Template.upgrades.Any(upgrade => upgrade.Id == _upgradeId) && e.GetModule<UpgradeModule>() != null && !e.GetModule<UpgradeModule>().CurrentUpgrades.Any(u => string.Equals(u.UpgradeId, _upgradeId)));
            }

            //if something was found, publish opening message
            if (target != null)
            {
                BuildingDataProvider provider = target.GetModule<BuildingDataProvider>();
                Navigate navigateMessage =  null;
                // Research and production buildings open their own windows in upgrade state.
                // Population buildings open the upgrade window limited to one entry.
                if (provider.Template.building_type == BuildingType.RESEARCH)
                {
                    ResearchWindowAction action = new ResearchWindowAction(provider, ResearchWindowState.Upgrade);
                    navigateMessage = new Navigate(this, typeof(ResearchWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                }

                if (provider.Template.building_type == BuildingType.PRODUCTION)
                {
                    ProductionWindowAction action = new ProductionWindowAction(provider, ProductionWindowState.Upgrade);
                    navigateMessage = new Navigate(this, typeof(ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                }

                if (provider.Template.building_type == BuildingType.POPULATION)
                {
                    UpgradeWindowAction action = new UpgradeWindowAction(provider);
                    action.ShowOnlyOne = true;
                    navigateMessage = new Navigate(this, typeof(UpgradeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action);
                }

                _bus.Publish(navigateMessage);
                // The camera focus is published after the window message and eases to the
                // building's center cell.
                _bus.Publish(new FocusMessage(target.Spatial.CenterCell, this, tween: true));
            }
        }
    }
}

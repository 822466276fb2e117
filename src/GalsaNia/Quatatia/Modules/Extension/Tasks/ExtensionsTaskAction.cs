/*
 * Focuses the view on the building that a task refers to by publishing a FocusMessage at that
 * building's cell. For a charge task, the id is matched against the building template, and the
 * first building not yet charged is chosen. Otherwise, the id is matched against the extension id
 * stored on the building. If nothing matches, no message is published.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Extension.Tasks
{
    public class ExtensionsTaskAction : ITaskAction
    {
        private string _id;
        private bool _isChargeTask;

        public ExtensionsTaskAction (string id, bool isChargeTask)
        {
            _id = id;
            _isChargeTask = isChargeTask;
        }

		public void Do()
		{
            var sl = ServiceLocator.Instance;

            Core.Game.Entities.GameEntity entity = null;
            var entityMgr = sl.GetService<IInstanceManager>().Current.EntityManager;

            if (_isChargeTask)
            {
                // Every building entity is expected to carry a BuildingDataProvider, since the
                // module is read without a null check.
                entity = entityMgr.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Template.id == _id && !e.GetModule<BuildingDataProvider>().Data.charged);
            }
            else
            {
                entity = entityMgr.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).FirstOrDefault(e => e.GetModule<BuildingDataProvider>().Data.extension_id == _id);
            }

            if (entity != null)
            {
                sl.GetService<Core.Messages.IMessageBus>().Publish(new FocusMessage(entity.Spatial.Cell, this, true));
            }
		}
    }
}

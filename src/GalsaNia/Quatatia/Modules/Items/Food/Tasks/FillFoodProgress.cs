/*
 * Gives the fillFood task the manager's current food as progress and zero as the start count.
 * Progress is therefore the absolute food level, not the amount gained since the task began.
 */
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Items.Food.Tasks
{
    public class FillFoodProgress : ITaskProgress
    {
        private IFoodManager _foodManager;

        public FillFoodProgress(IFoodManager foodManager)
        {
            _foodManager = foodManager;
        }

        #region ITaskProgress implementation

        public float CalcProgress()
        {
            return _foodManager.CurrentFood;
        }

        public float CalcStartCount()
        {
            return 0;
        }

        #endregion
    }
}

/*
 * Reports task progress as the number of park buildings with the given template id whose charged
 * flag is true. The start count is 0, so the progress is an absolute count and not the gain since
 * the task began.
 */
using System.Linq;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Extension.Tasks
{
    public class ChargedProgress :  ITaskProgress
    {
        private IParkManager _parkManager;
        private string _objectId;

        public ChargedProgress(IParkManager parkManager, string objectId)
        {
            _parkManager = parkManager;
            _objectId = objectId;
        }

        public float CalcProgress()
        {
            return _parkManager.ParkData.Buildings.Count(each => each.TemplateId == _objectId && each.charged == true);
        }

        public float CalcStartCount()
        {
            return 0;
        }
    }
}

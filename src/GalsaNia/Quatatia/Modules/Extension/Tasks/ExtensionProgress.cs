using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Tasks;

namespace GalsaNia.Quatatia.Modules.Extension.Tasks
{
    /// <summary>
    /// Reports task progress as 1 once the user owns the extension with the given id and 0 before
    /// that. Its start count is 0, so the progress needs no baseline.
    /// </summary>
    public class ExtensionProgress :  ITaskProgress
    {
        private IExtensionManager _extensionManager;
        private string _extensionId;

        public ExtensionProgress(IExtensionManager extensionManager, string extensionId)
        {
            _extensionManager = extensionManager;
            _extensionId = extensionId;
        }

        public float CalcProgress()
        {
            return _extensionManager.HasUserExtension(new MongoId(_extensionId)) ? 1 : 0;
        }

        public float CalcStartCount()
        {
            return 0;
        }
    }
}

using Newtonsoft.Json.Linq;

namespace Galsania.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// The server's answer to one action of a batch: {"success":..,"data":..}.
    /// </summary>
    public class ExecutionBatchResult
    {
        public bool success;

        public JToken data;
    }
}

using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// The answer to batch.executeBatch: one result per action, in the order they were sent.
    /// </summary>
    public class ExecuteBatchResponse
    {
        public string batch_id;

        public List<ExecutionBatchResult> results;
    }
}

/*
 * Registers one UpJsonCall, executeBatch, on the "batch" service. ExecuteBatch queues it without
 * per-message callbacks, so the ExecuteBatchResponse reaches the call's OnComplete subscribers, or
 * OnError on failure. Each action is a dictionary of named values, sent unchanged.
 */
namespace GalsaNia.Quatatia.WebServices.Batches {
    using System.Collections.Generic;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.WebServices.DataTransfer;

    /// <summary>
    /// Sends a batch of actions as batch.executeBatch(actions, batchId).
    /// </summary>
    public class BatchService : BaseService, IBatchService {
        public BatchService(IRemoteServices remoting)
            : base(remoting, "batch") {
            executeBatch = new UpJsonCall<ExecuteBatchResponse>(this, "executeBatch");
        }

        public UpJsonCall<ExecuteBatchResponse> executeBatch { get; private set; }

        public void ExecuteBatch(List<Dictionary<string, object>> batchData, string batchId) {
            WebMessage message = RemoteServices.CreateMessage();
            executeBatch.PrepareMessage(message, batchData, batchId);
            RemoteServices.QueueMessage(executeBatch, message);
        }
    }
}

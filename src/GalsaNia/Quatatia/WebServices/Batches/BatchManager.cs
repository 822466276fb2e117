namespace GalsaNia.Quatatia.WebServices.Batches {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Alvario;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Util;
    using GalsaNia.Core.Utils;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.WebServices.DataTransfer;
    using Galsania.Quatatia.WebServices.DataTransfer;

    /// <summary>
    /// Sends batches through the batch service in the order they were executed and tells each
    /// action's target about its result. The lazy batch is also sent every few seconds, so lazy
    /// actions do not wait for the next instant one. PendingBatchMessage reports when batches
    /// start and stop being pending.
    /// </summary>
    public class BatchManager : IBatchManager {
        private const float LazyBatchInterval = 5f;

        private readonly IBatchService _batchService;
        private readonly IMessageBus _bus;
        private readonly Queue<KeyValuePair<string, ExecutionBatch>> _pending = new Queue<KeyValuePair<string, ExecutionBatch>>();
        private int _nextBatchId;

        public BatchManager(IBatchService batchService, IMessageBus bus, ICoroutineStarter coroutineStarter) {
            _batchService = batchService;
            _bus = bus;
            LazyBatch = new ExecutionBatch(this);
            _batchService.executeBatch.OnComplete += OnBatchExecuted;
            _batchService.executeBatch.OnError += OnBatchFailed;
            coroutineStarter.StartCoroutine(ExecuteLazyBatch());
        }

        public ExecutionBatch LazyBatch { get; private set; }

        public bool BatchesPending {
            get { return _pending.Count > 0; }
        }

        public void ExecuteBatch(ExecutionBatch batch, List<Dictionary<string, object>> data) {
            _nextBatchId++;
            string batchId = _nextBatchId.ToString();
            _pending.Enqueue(new KeyValuePair<string, ExecutionBatch>(batchId, batch));
            if(_pending.Count == 1) {
                _bus.Publish(new PendingBatchMessage(this, true));
            }
            _batchService.ExecuteBatch(data, batchId);
        }

        /// <summary>
        /// Answers come in the order the batches were sent, so the oldest pending batch is the one
        /// answered.
        /// </summary>
        private void OnBatchExecuted(ExecuteBatchResponse response) {
            var batch = _pending.Dequeue();
            List<ExecutionBatchResult> results = response != null && response.results != null
                ? response.results
                : new List<ExecutionBatchResult>();
            if(response != null && response.batch_id != batch.Key) {
                Logger.Log("[Batches]Answer for batch " + response.batch_id + " while waiting for " + batch.Key, LogLevel.Error);
            }
            Finish(batch.Value, results);
        }

        private void OnBatchFailed(WebError error) {
            Finish(_pending.Dequeue().Value, new List<ExecutionBatchResult>());
        }

        private void Finish(ExecutionBatch batch, List<ExecutionBatchResult> results) {
            if(_pending.Count == 0) {
                _bus.Publish(new PendingBatchMessage(this, false));
            }
            for(int i = 0; i < batch.Entries.Count; i++) {
                ExecutionBatchResult result = i < results.Count && results[i] != null
                    ? results[i]
                    : new ExecutionBatchResult();
                try {
                    if(result.success) {
                        batch.Entries[i].Target.ActionDone(result);
                    } else {
                        batch.Entries[i].Target.ActionFailed(result);
                    }
                } catch(Exception e) {
                    // One failing target must not keep the others of the batch from their results.
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        private IEnumerator ExecuteLazyBatch() {
            float lastExecution = UnityEngine.Time.realtimeSinceStartup;
            while(true) {
                yield return null;
                if(UnityEngine.Time.realtimeSinceStartup - lastExecution >= LazyBatchInterval) {
                    lastExecution = UnityEngine.Time.realtimeSinceStartup;
                    LazyBatch.Execute();
                }
            }
        }
    }
}

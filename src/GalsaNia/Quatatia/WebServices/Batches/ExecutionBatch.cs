namespace GalsaNia.Quatatia.WebServices.Batches {
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Collects actions; Execute hands the collected ones to the manager as one batch and starts
    /// collecting anew.
    /// </summary>
    public class ExecutionBatch {
        private readonly IBatchManager _manager;
        private readonly List<ExecutionBatchEntry> _entries = new List<ExecutionBatchEntry>();

        public ExecutionBatch(IBatchManager manager) {
            _manager = manager;
        }

        public List<ExecutionBatchEntry> Entries {
            get { return _entries; }
        }

        public void AddBatchAction(ExecutionBatchEntry entry) {
            _entries.Add(entry);
        }

        /// <summary>
        /// Does nothing while no action was added.
        /// </summary>
        public void Execute() {
            if(_entries.Count == 0) {
                return;
            }
            var batch = new ExecutionBatch(_manager);
            batch._entries.AddRange(_entries);
            _entries.Clear();
            _manager.ExecuteBatch(batch, batch._entries.Select(entry => entry.Data).ToList());
        }
    }
}

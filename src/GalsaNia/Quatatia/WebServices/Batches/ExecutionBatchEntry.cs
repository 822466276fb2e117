namespace GalsaNia.Quatatia.WebServices.Batches {
    using System.Collections.Generic;

    /// <summary>
    /// One action of a batch: the data sent for it and the target told about its result.
    /// </summary>
    public class ExecutionBatchEntry {
        public IExecutionBatchTarget Target { get; set; }

        public Dictionary<string, object> Data { get; set; }
    }
}

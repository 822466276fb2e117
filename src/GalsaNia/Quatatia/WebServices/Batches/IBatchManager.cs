/*
 * Batch contract that executes an ExecutionBatch with a list of string-keyed dictionaries, and
 * exposes a lazy batch and a pending flag.
 */
namespace GalsaNia.Quatatia.WebServices.Batches {
  using System.Collections.Generic;
  
  public interface IBatchManager {
    void ExecuteBatch(ExecutionBatch batch, List<Dictionary<string, object>> data);
    ExecutionBatch LazyBatch { get; }
    bool BatchesPending { get; }
  }
}

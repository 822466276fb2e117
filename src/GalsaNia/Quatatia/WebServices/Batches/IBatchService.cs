/*
 * Service contract that exposes an executeBatch call object typed by ExecuteBatchResponse and a
 * method that sends batch data under a batch id.
 */
namespace GalsaNia.Quatatia.WebServices.Batches {
  using System.Collections.Generic;
  using DataTransfer;
  
  public interface IBatchService
  {
    UpJsonCall<ExecuteBatchResponse> executeBatch { get;}

    void ExecuteBatch(List<Dictionary<string, object>> batchData, string batchId);
  }
}

/*
 * Callback target for batch execution that receives an ExecutionBatchResult on success or on
 * failure.
 */
namespace GalsaNia.Quatatia.WebServices.Batches {
  using Core.Game.Entities;
  using Galsania.Quatatia.WebServices.DataTransfer;


  public interface IExecutionBatchTarget {
    void ActionDone(ExecutionBatchResult result);
    void ActionFailed(ExecutionBatchResult result);
  }
}

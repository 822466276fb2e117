/*
 * Exposes a read-only float CompletionPrice; IPaymentManager.GetCompletionPrice has an overload
 * that takes an implementer of this interface.
 */
namespace Alvario {
  public interface IAccelerateable {
    float CompletionPrice { get; }
  }
}

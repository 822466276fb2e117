/*
 * Declares result and failure enums and a payment request command that carries a settable
 * IBalanceProvider and a read-only PaymentResponse.
 */
namespace GalsaNia.Quatatia.Payment.Requests {
  using Modules.Commands;


  public enum PaymentResultIdent {
    Success,
    Fault
  }
  
  /// <summary>
  /// None is 0, which is also the default value of an unassigned PaymentFailure field.
  /// </summary>
  public enum PaymentFailure {
    None,
    Level,
    Balance,
    BalancePremium,
    Invalid,
    NoPriceSelected,
    Connection,
    }
  
  
  public interface IPaymentRequest : ICommand {

    IBalanceProvider Balance { get; set; }
    
    PaymentResponse Response { get; }
  }

}

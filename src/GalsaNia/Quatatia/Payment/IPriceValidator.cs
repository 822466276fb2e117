/*
 * Contract to check, pay and alert for a single validator. Its three signatures match
 * IBalanceProvider's, which registers validators by PriceType.
 */
namespace GalsaNia.Quatatia.Payment {
  using Modules.Notifications.Messages;
  using Requests;
  
  public interface IPriceValidator {
    PaymentFailure HasSufficientBalance(IBasePrice price, uint amount);
    object Pay(IBasePrice price, uint amount);
    ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure);
  }
}

/*
 * Balance contract that registers and deregisters IPriceValidator instances per PriceType. It
 * offers the same check, pay and alert signatures that IPriceValidator declares.
 */
namespace GalsaNia.Quatatia.Payment {
  using Modules.Notifications.Messages;
  using Requests;

  public interface IBalanceProvider {
    void RegisterValidator(IPriceValidator validator, PriceType type);
    void DeregisterValidator(IPriceValidator validator, PriceType type);

    PaymentFailure HasSufficientBalance(IBasePrice price, uint amount);
    object Pay(IBasePrice price, uint amount);
    ShowPopupMessage ShowInsufficientAlert(IBasePrice price, uint amount, PaymentFailure failure);
  }
}

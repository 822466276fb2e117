/*
 * Extends IBasePrice with a settable Currency, whose members are Default and Premium.
 */
namespace GalsaNia.Quatatia.Payment {

  public enum Currency {
    Default,
    Premium
  }

  public interface IPrice : IBasePrice {
    Currency Currency { get; set; }
  }
}

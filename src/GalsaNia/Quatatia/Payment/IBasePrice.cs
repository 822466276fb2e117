/*
 * Declares the PriceType kinds and a base price contract with a type, an unsigned amount that
 * cannot be negative, and a Sprite icon.
 */
namespace GalsaNia.Quatatia.Payment {
  using UnityEngine;
  
  
  public enum PriceType {
    Composite,
    Balance,
    Product,
  }
  
  
  public interface IBasePrice {
    PriceType Type {get;}
    uint Amount { get; set; }
    Sprite GetIcon();
  }
}

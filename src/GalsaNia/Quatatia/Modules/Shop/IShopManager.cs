/*
 * Lists shop items and buys one given item.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public interface IShopManager
  {
    IEnumerable<IShopItem> GetItems();
    void BuyItem(IShopItem item);
  }
}

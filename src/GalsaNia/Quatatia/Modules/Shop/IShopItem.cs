/*
 * A shop offer: id, the rewards it grants, a base price, and title and description translations.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public interface IShopItem
  {
    MongoId Id { get; }
    List<VOReward> Rewards { get; }
    IBasePrice Price { get; }
    string Translation { get; }
    string DescriptionTranslation { get; }
  }
}

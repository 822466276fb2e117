/*
 * Describes a product template: its id, skin, categories, price, evolution level and translation
 * strings. It also provides extension data and can be accelerated through the two interfaces it
 * extends.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public interface IProductTemplate : IExtensionDataProvider, Alvario.IAccelerateable
  {
    /// <summary>
    /// A list, so one template can carry several categories at once.
    /// </summary>
    List<ProductCategory> Categories { get; }
    MongoId Id { get; }
    string Skin { get; }
    float Price { get; }
    int EvoLevel { get; }
    string Translation { get; }
    string DescriptionTranslation { get; }

  }
}

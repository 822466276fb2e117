/*
 * Internal template extension that tags a product template with a special type that can be set
 * after creation.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Special
{
  internal interface ISpecialTemplate : IProductTemplateExtension
  {
    SpecialType Type { get; set; }
  }
}

/*
 * Product extension that lists the food type names an animal food template belongs to.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Animals.Feed
{
    public interface IAnimalFoodTemplate : IProductTemplateExtension, IExtensionData
    {
        List<string> FoodTypes { get; }
    }
}

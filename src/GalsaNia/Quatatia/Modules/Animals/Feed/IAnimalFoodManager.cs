/*
 * Looks up animal food templates for food type names and tests whether a product is animal food.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Animals.Feed
{
    public interface IAnimalFoodManager
    {
        IEnumerable<IAnimalFoodTemplate> GetTemplatesForFoodTypes(IEnumerable<string> foodTypes);

        bool IsAnimalFood(IProductTemplate template);
    }
}

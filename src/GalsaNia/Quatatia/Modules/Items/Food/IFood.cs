using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    /// <summary>
    /// Defines teh default values for a food instance.
    /// </summary>
    public interface IFood : IUserProductExtension, IExtensionData
    {
        /// <summary>
        /// Product of the food template.
        /// </summary>
        MongoId ProductId { get; }
        float Durability { get; }

        /// <summary>
        /// Gets the template (static data) for this food.
        /// </summary>
        IFoodTemplate Template { get; }
    }
}

using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Food
{
    /// <summary>
    /// Template interface to structure food static data in a world.
    /// </summary>
    public interface IFoodTemplate : IProductTemplateExtension, IExtensionData
    {
        /// <summary>
        /// Product id for this food.
        /// </summary>
        MongoId Id { get; }
        float FoodValue { get; }
        float Durability { get; }
        /// <summary>
        /// How fast durability falls.
        /// </summary>
        float Spoilage { get; }

        /// <summary>
        /// Product this food turns into once it has spoiled.
        /// </summary>
        IProductTemplate RottenProductTemplate{ get; }
        bool IsFreshFood { get; }
    }
}

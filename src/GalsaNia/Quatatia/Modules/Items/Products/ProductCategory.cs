/*
 * Categories a product template can list; IProductTemplate exposes them as a list, so several can
 * apply.
 */
namespace GalsaNia.Quatatia.Modules.Items.Products
{
  public enum ProductCategory
  {
    Food,
    Material,
    Tool,
    AnimalFood,
    Rotten,
    Seed,
    Weapon,
    Potion,
    Clothing,
    Dye,
    IgnoreWarehouseSpace,
    Convertible,
    PaintingBox,
    Gem
  }
}

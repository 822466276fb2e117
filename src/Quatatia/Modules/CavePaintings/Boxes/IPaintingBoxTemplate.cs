/*
 * Template contract that is at once a product template extension, an extension data provider and
 * extension data itself. It adds a MongoId, a settable theme and a method that adds template
 * extension data.
 */
namespace Quatatia.Modules.CavePaintings.Boxes {
  using Paintings;
  using GalsaNia.Quatatia.Modules.Items.Products;
  using GalsaNia.Quatatia.ValueObjects.ExtensionData;
  using GalsaNia.Quatatia.Modules.Mongo;

public interface IPaintingBoxTemplate : IProductTemplateExtension, IExtensionDataProvider, IExtensionData {
    MongoId Id { get; }
    PaintingThemes Theme { get; set; }
    void AddExtensionData(Assets.Quatatia.Modules.CavePaintings.Boxes.IPaintingBoxTemplateExtension data);
  }
}

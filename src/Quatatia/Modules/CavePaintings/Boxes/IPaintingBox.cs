/*
 * Painting box contract that combines a product extension with extension data, and adds a MongoId,
 * a settable part id and a settable box template.
 */
namespace Quatatia.Modules.CavePaintings.Boxes {
  using GalsaNia.Quatatia.Modules.Items.Products;
  using GalsaNia.Quatatia.ValueObjects.ExtensionData;
  using GalsaNia.Quatatia.Modules.Mongo;
  public interface IPaintingBox : IUserProductExtension, IExtensionData {
    MongoId PaintingBoxId { get; }
    string PartId { get; set; }
    IPaintingBoxTemplate Template { get; set; }
  }
}

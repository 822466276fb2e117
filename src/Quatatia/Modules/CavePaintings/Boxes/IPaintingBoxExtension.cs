/*
 * Extension data that holds a settable reference to an IPaintingBox.
 */
namespace Quatatia.Modules.CavePaintings.Boxes {
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

  public interface IPaintingBoxExtension : IExtensionData {
    IPaintingBox PaintingBox { get; set; }
  }
}

/*
 * Read-only view of a park object with grid cell coordinates, a flipped flag, a MongoId and a
 * template id.
 */
namespace GalsaNia.Quatatia.ValueObjects {
  using Quatatia.Modules.Mongo;


  public interface IVOParkObject {
    int cell_x { get; }
    int cell_y { get; }
    bool flipped { get; }
    MongoId id { get; }
    string TemplateId { get; }
  }
}

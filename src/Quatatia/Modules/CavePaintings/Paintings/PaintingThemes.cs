/*
 * Five painting themes with implicit values 0 to 4; the trailing comma is legal and adds no
 * member.
 */
namespace Quatatia.Modules.CavePaintings.Paintings {
  public enum PaintingThemes {
    Build,
    Farm,
    Hunt,
    Pray,
    Art,
  }
}

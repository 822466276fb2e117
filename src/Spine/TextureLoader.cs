/*
 * Loader contract that loads an AtlasPage from a path and unloads an untyped texture, plus the
 * texture wrap values.
 */
namespace Spine {
  public interface TextureLoader {
    void Load(AtlasPage page, string path);
    void Unload(object texture);
  }

  public enum TextureWrap {
    MirroredRepeat = 0,
    ClampToEdge = 1,
    Repeat = 2
  }
}

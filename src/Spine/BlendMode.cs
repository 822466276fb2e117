/*
 * Four blend modes with explicit values 0 to 3.
 */
namespace Spine {
  public enum BlendMode {
    Normal = 0,
    Additive = 1,
    Multiply = 2,
    Screen = 3
  }
}

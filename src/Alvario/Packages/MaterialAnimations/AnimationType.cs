/*
 * Three-member enum with implicit values: Loop is 0, Ping is 1 and Once is 2.
 */
namespace Alvario.Packages.MaterialAnimations {
  public enum AnimationType {
    Loop,
    Ping,
    Once
  }
}

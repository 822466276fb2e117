/*
 * Two enums with explicit values: a two-way MixDirection and a three-way MixPose.
 */
namespace Spine {
  public enum MixDirection {
    In = 0,
    Out = 1
  }

  public enum MixPose {
    Setup = 0,
    Current = 1,
    CurrentLayered = 2
  }
}

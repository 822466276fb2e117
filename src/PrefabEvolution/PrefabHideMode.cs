/*
 * Two-state enum with explicit values: Open is 0 and Closed is 1.
 */
namespace PrefabEvolution {
  public enum PrefabHideMode {
    Open = 0,
    Closed = 1
  }
}

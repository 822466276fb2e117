/*
 * Flags enum whose members combine bits.
 */
namespace Spine {
  using System;

  [Flags]
  public enum TransformMode {
    Normal = 0,
    /// <summary>
    /// 7 is 1 | 2 | 4, so it includes the NoRotationOrReflection and NoScale bits.
    /// NoScaleOrReflection, 6, is NoScale plus bit 4, which has no named member.
    /// </summary>
    OnlyTranslation = 7,
    NoRotationOrReflection = 1,
    NoScale = 2,
    NoScaleOrReflection = 6
  }
}

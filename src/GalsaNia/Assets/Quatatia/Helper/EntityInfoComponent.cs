using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Helper
{
  /// <summary>
  /// Keeps a UI element (e.g. a pin) over its entity on the pin canvas, moved by a manual offset.
  /// While the entity is on screen the element shows only if ShowOnScreen is set; while it is off
  /// screen it shows only if DoKeepInBounds is set, and then sits at the nearest canvas edge.
  /// </summary>
  public class EntityInfoComponent : MonoBehaviour
  {
    private const string PinCanvas = "UI - Infos/Pins";

    public float ManualOffsetX;
    public float ManualOffsetY;
    public RectTransform RootCanvasRect;
    public GameEntity Entity;
    public bool ShowOnScreen = true;
    public bool DoKeepInBounds;

    void LateUpdate()
    {
      if (Entity == null || Entity.Spatial == null || Camera.main == null)
      {
        return;
      }

      Cell cell = Entity.Spatial.CenterCell ?? Entity.Spatial.Cell;
      if (cell == null)
      {
        return;
      }

      Vector2 position = WorldGUIUtils.Cell2UIPosition(cell, PinCanvas) + new Vector2(ManualOffsetX, ManualOffsetY);

      bool visible = ShowOnScreen;
      if (RootCanvasRect != null)
      {
        // Canvas positions are centred on the canvas, so the bounds are half its size.
        Vector2 half = RootCanvasRect.rect.size * 0.5f * RootCanvasRect.localScale.x;
        bool onScreen = Mathf.Abs(position.x) <= half.x && Mathf.Abs(position.y) <= half.y;
        if (!onScreen)
        {
          visible = DoKeepInBounds;
          position = new Vector2(Mathf.Clamp(position.x, -half.x, half.x), Mathf.Clamp(position.y, -half.y, half.y));
        }
      }

      transform.localPosition = position;
      transform.localScale = visible ? Vector3.one : Vector3.zero;
    }
  }
}

/*
 * Converts a world position into a position on a named UI canvas, measured from the canvas centre.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class WorldGUIUtils
    {
        /// <summary>
        /// Scales the main camera's viewport point by the canvas rect size and shifts it to the
        /// centre. For a 1920x1080 canvas, viewport (0.75, 0.5) gives (1440, 540) + (-960, -540) =
        /// (480, 0), which is then multiplied by the canvas's x scale. It throws when the named
        /// object or its Canvas is missing.
        /// </summary>
        public static Vector2 World2UIPosition(this Vector3 world, string canvas = "UI - Infos/Pins")
        {
            Vector2 viewport = Camera.main.WorldToViewportPoint(world);
       
            var canvasGo = GameObject.Find(canvas);
            if (canvasGo == null)
            {
                throw new Exception(string.Format("canvas named '{0}' not found", canvas));
            }
        
            var canvasComponent = canvasGo.GetComponent<Canvas>();
            if (canvasComponent == null)
            {
                throw new Exception(string.Format("canvas gameobject '{0}' has no canves component", canvas));
            }
        
            RectTransform CanvasRect = canvasComponent.transform as RectTransform;
            Vector2 WorldObject_ScreenPosition = CanvasRect.rect.size;
       
            Vector2 WorldObject_ScreenCenter = -0.5f * WorldObject_ScreenPosition;
        
            Vector2 screenPoint = new Vector2(
                (viewport.x ) * WorldObject_ScreenPosition.x,
                (viewport.y ) * WorldObject_ScreenPosition.y);

        
            Vector2 res = (screenPoint + WorldObject_ScreenCenter) * CanvasRect.localScale.x;

            return res;
        }

        /// <summary>
        /// Places the cell at height 0, with cell X on world x and cell Y on negative world z.
        /// </summary>
        public static Vector2 Cell2UIPosition(Cell cell, string canvas = "UI - Infos/Pins")
        {
            return World2UIPosition(new Vector3(cell.X, 0, -cell.Y), canvas);
        }
    }
}

/*
 * Immutable placement data for a tutorial pointer. TutorialPointer copies the anchors and offset
 * onto its RectTransform and rotates it by Rotation degrees around the z axis.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class PointerConfig
    {
        public PointerConfig(Vector2 anchorMin, Vector2 anchorMax, Vector2 offset, float rotation)
        {
            AnchorMin = anchorMin;
            AnchorMax = anchorMax;
            Offset = offset;
            Rotation = rotation;
        }

        public Vector2 AnchorMin { get; private set; }
        public Vector2 AnchorMax { get; private set; }
        public Vector2 Offset { get; private set; }
        public float Rotation { get; private set; }
    }
}

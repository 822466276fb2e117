/*
 * Turns a scenery object's first child renderer bounds into an integer grid rectangle on Awake,
 * shows or hides it by toggling its GameObject, and outlines the rectangle as a gizmo when
 * selected.
 */
using GalsaNia.Core.Game;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Surrounding
{
    public class SurroundingObject : MonoBehaviour 
    {
        private Rectangle2D _bounds;

        public void Awake()
        {
            Bounds b = GetComponentInChildren<Renderer>().bounds;
            // World z is negated into grid Y, with the far (max z) edge as the row origin; for
            // example, max.z 3.7 gives Y = -RoundToInt(3.2) = -3. Width and height are the rounded
            // sizes.
            _bounds = new Rectangle2D(Mathf.RoundToInt(b.min.x),-Mathf.RoundToInt(b.max.z-0.5f), Mathf.RoundToInt(b.size.x), Mathf.RoundToInt(b.size.z));
        }

        public Rectangle2D Bounds
        {
            get { return _bounds; }
        }

        internal bool IsVisible
        {
            get { return gameObject.activeSelf; }
        }

        internal void Show()
        {
            gameObject.SetActive(true);
        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnDrawGizmosSelected()
        {
            if (_bounds != null)
            {
                Gizmos.color = new Color(1, 0, 0, 1);

                //Draw Origin and Target
                var origin = new Vector3(_bounds.X, 0, -1*_bounds.Y);
                var target = origin + Vector3.right*_bounds.Width;
                // Subtracting forward runs from the max-z edge back toward min z, which matches
                // the negated Y.
                var target2 = origin - Vector3.forward*_bounds.Height;
                var target3 = target2 + Vector3.right*_bounds.Width;
                Gizmos.DrawLine(origin, target);
                Gizmos.DrawLine(target, target3);
                Gizmos.DrawLine(target3, target2);
                Gizmos.DrawLine(target2, origin);
            }
        }
    }
}

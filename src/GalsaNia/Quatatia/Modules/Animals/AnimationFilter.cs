/*
 * Shared base for grid animation filters: it holds the path network, grid offset, previous
 * animation and a static candidate list, and names the steps a subclass provides. It also reads an
 * animation's turn from the end of its name, and turns its "direction" property into a grid offset
 * relative to the current facing.
 */
using System.Collections.Generic;
using GalsaNia.Animations.Config;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public abstract class AnimationFilter : GalsaNia.Animations.IAutoAnimationFilter
    {
        /// <summary>
        /// Static, so every filter instance shares one list. Users must clear it after each pick.
        /// </summary>
        protected static List<AutoAnimationAnimConfig> FilteredAnims = new List<AutoAnimationAnimConfig>();
        protected AutoAnimationAnimConfig PrevAnimConf = null;
        protected PathNetwork PathNetwork;
        protected Vector3 GridOffset;
        protected abstract GameObject Instance { get; }

        protected const float PositionErrorTolerance = float.Epsilon;
        protected const float RotationErrorTolerance = float.Epsilon;
        protected const string PropertyChance = "chance";
        protected const string PropertyDirecton = "direction";

        public abstract AutoAnimationAnimConfig FilterAnimations(IEnumerable<AutoAnimationAnimConfig> animations, Vector3 forwardDir);
        protected abstract Point2D CalcPivot(Vector2 direction);
        protected abstract void UpdateEntityPosition(AutoAnimationAnimConfig animation, Vector2 forwardDirection);
        protected abstract bool AnimPossible(AutoAnimationAnimConfig animation, Vector2 forwardDirection);

        protected bool IsRotatingLeftOrRight(AutoAnimationAnimConfig animation)
        {
            return IsRotatingLeft(animation) || IsRotatingRight(animation);
        }

        protected bool IsRotatingLeft(AutoAnimationAnimConfig animation)
        {
            // Only the name's suffix decides the turn, so "Left" and "Right" must end the
            // animation name exactly.
            return animation.Name.EndsWith("Left");
        }

        protected bool IsRotatingRight(AutoAnimationAnimConfig animation)
        {
            return animation.Name.EndsWith("Right");
        }

        protected Point2D GetPositionOffset(string directions, Vector2 forwardDirection)
        {
            if (!string.IsNullOrEmpty(directions))
            {
                int x = 0;
                int y = 0;
                int rotation = 0;
                // Each character sets the step's angle relative to forward: f is 0, b is 180, r is
                // 90 and l is -90. The rounded, rotated forward vector is then added. Other
                // characters repeat the last angle, starting at forward. For example, "ff" facing
                // (1,0) gives (2,0).
                foreach (char c in directions)
                {
                    switch (c)
                    {
                        case 'f':
                            rotation = 0;
                            break;
                        case 'b':
                            rotation = 180;
                            break;
                        case 'r':
                            rotation = 90;
                            break;
                        case 'l':
                            rotation = -90;
                            break;
                    }
                    Vector2 v = forwardDirection.Rotate( rotation);
                    x += Mathf.RoundToInt(v.x);
                    y += Mathf.RoundToInt(v.y);
                }
                return new Point2D(x, y);
            }
            // Null for an empty or missing property, and callers then skip the move.
            return null;
        }

    }
}

/*
 * Chooses the next automatic animation for a pet and moves the pet's grid footprint to match. An
 * animation qualifies when it has a chance above zero, is not marked special, and its rotated and
 * shifted footprint stays on cells open to UnassignedDudes; one of those is then drawn by weighted
 * chance. For the chosen animation, the pet is snapped to the pivot corner for its facing, turned
 * to face that way, and its spatial cells are rotated and moved as the animation requires.
 */
using GalsaNia.Animations.Config;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Park;
using System;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pets
{
    public class PetsAnimFilter : AnimationFilter
    {
        private readonly PetsDataProvider _dataProvider;
        private GameObject _instance;

        public PetsAnimFilter(PetsDataProvider dataProvider, Paths.PathNetwork pathNetwork)
        {
            _dataProvider = dataProvider;
            PathNetwork = pathNetwork;
            // Half a cell on x and z, so positions sit at cell centers; it is subtracted again
            // when a world position is read back as a grid position.
            GridOffset = new UnityEngine.Vector3(0.5f, 0, -0.5f);
        }

        protected override GameObject Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Reads the prefab instance from the owner's renderer on first use and keeps
                    // it.
                    _instance = (_dataProvider.Owner.Renderer as MeshRenderModule).PrefabInstance;
                }
                return _instance;
            }
        }

        public override AutoAnimationAnimConfig FilterAnimations(System.Collections.Generic.IEnumerable<AutoAnimationAnimConfig> animations, Vector3 forwardDir)
        {
            AutoAnimationAnimConfig ret = null;

            if (_dataProvider.Owner != null)
            {
                // filter by direction & collision
                float totalChance = 0;
                // Forward is rounded to a whole grid step, with z negated because grid y runs
                // against world z.
                var diffForward = new UnityEngine.Vector2(Mathf.Round(forwardDir.x),
                    -Mathf.Round(forwardDir.z));
                foreach (var each in animations)
                {
                    if (AnimPossible(each, diffForward))
                    {
                        totalChance += each.Properties.GetProperty<float>(AnimationFilter.PropertyChance, 0);
                        FilteredAnims.Add(each);
                    }
                }

                // Weighted draw over the shuffled list: with chances 2 and 3 the total is 5; a
                // roll of 4 in order (2,3) gives 4-2 = 2, then 2-3 = -1, so the second animation
                // is chosen.
                var rand = UnityEngine.Random.Range(0f, totalChance);
                var random = new System.Random();
                foreach (var each in FilteredAnims.OrderBy((item) => random.Next()))
                {
                    rand -= each.Properties.GetProperty(AnimationFilter.PropertyChance, 0f);
                    if (rand <= 0f)
                    {
                        UpdateEntityPosition(each, diffForward);
                        PrevAnimConf = each;
                        ret = each;
                        break;
                    }
                }
                // Cleared after each call so candidates do not pile up across calls; when none
                // qualified the total is 0 and null is returned.
                FilteredAnims.Clear();
            }

            return ret;
        }

        /// <summary>
        /// Picks the footprint corner the turn or move is taken around: facing up (y &lt; 0) gives
        /// (X, Y), down (y &gt; 0) gives (X2-1, Y2-1), right gives (X2-1, Y), left gives (X, Y2-1),
        /// and a zero direction gives (0, 0).
        /// </summary>
        protected override Point2D CalcPivot(UnityEngine.Vector2 direction)
        {
            var rect = _dataProvider.Owner.Spatial.OccupiedCells.Bounds;
            var pivotX = 0;
            var pivotY = 0;
            if (direction.y < 0)
            {
                pivotX = rect.X;
                pivotY = rect.Y;
            }
            else if (direction.y > 0)
            {
                pivotX = rect.X2 - 1;
                pivotY = rect.Y2 - 1;
            }
            else if (direction.x > 0)
            {
                pivotX = rect.X2 - 1;
                pivotY = rect.Y;
            }
            else if (direction.x < 0)
            {
                pivotX = rect.X;
                pivotY = rect.Y2 - 1;
            }
            return new Point2D(pivotX, pivotY);
        }

        protected override void UpdateEntityPosition(AutoAnimationAnimConfig animation, UnityEngine.Vector2 forwardDirection)
        {
            var currentGridPos = Instance.transform.position - GridOffset;
            var pivot = CalcPivot(forwardDirection);
            var displacement = new Vector2(currentGridPos.x - pivot.X, -currentGridPos.z - pivot.Y);
            // Snaps the transform to the pivot when they differ, and warns when the gap is a whole
            // cell or more.
            if (Math.Abs(displacement.x) > float.Epsilon || Math.Abs(displacement.y) > float.Epsilon)
            {
                if (Math.Abs(displacement.x) >= 1f || Math.Abs(displacement.y) >= 1f)
                    if (PrevAnimConf != null)
                        Debug.LogWarning(string.Format("[PETSANIMFILTER] {0}.{1}.{2} -> {3} diffx:{4} diffy:{5} check direction property!", Instance.GetInstanceID(), _dataProvider.Data.TemplateId, PrevAnimConf.Name, animation.Name, displacement.x, displacement.y));
                Instance.transform.position = new UnityEngine.Vector3(pivot.X, 0, -pivot.Y) + GridOffset;
            }

            // UpdateRotation
            float diffY = 0;
            // x = 1 gives 90 degrees, x = -1 gives (360 - 90) % 360 = 270, y > 0 gives 180, and
            // facing up keeps 0.
            if (forwardDirection.x > 0 || forwardDirection.x < 0)
            {
                diffY = (360 + forwardDirection.x * 90)%360;
            }
            else if (forwardDirection.y > 0)
            {
                diffY = 180;
            }

            var prevRotation = Instance.transform.localRotation.eulerAngles.y;
            var yDif = (prevRotation - diffY) % 360;
            // Only sets the rotation when it really differs, treating values just under 360 as
            // equal to 0.
            if ((Math.Abs(yDif) < 350 && Math.Abs(yDif) > float.Epsilon) ||
                (Math.Abs(yDif) > 350 && Math.Abs(yDif - 360) > float.Epsilon))
            {
                Instance.transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0, diffY, 0));
            }

            // UpdateGridPosition
            if (IsRotatingLeftOrRight(animation))
            {
                _dataProvider.Owner.Spatial.RotateAround(pivot.X, pivot.Y, IsRotatingLeft(animation) ? -90 : 90);
            }

            var positionOffset = GetPositionOffset(animation.Properties.GetProperty<string>(PropertyDirecton), forwardDirection);
            if (positionOffset != null)
            {
                _dataProvider.Owner.Spatial.Move(positionOffset.X, positionOffset.Y, 0);
            }
        }

        protected override bool AnimPossible(AutoAnimationAnimConfig animation, Vector2 forwardDirection)
        {
            // Animations with no chance or marked special are never chosen here.
            if (animation.Properties.GetProperty<float>(PropertyChance, 0f) == 0 ||
                animation.Properties.GetProperty("specialAnimation", false))
            {
                return false;
            }

            var pivot = CalcPivot(forwardDirection);
            var rect = _dataProvider.Owner.Spatial.OccupiedCells.Bounds.Translated(0, 0, 0);

            // Applies the same rotation and offset that UpdateEntityPosition would apply, to test
            // the footprint the pet would end up in.
            if (IsRotatingLeftOrRight(animation))
            {
                rect.RotateAround90(pivot, IsRotatingLeft(animation) ? -90D : 90D);
            }

            var positionOffset = GetPositionOffset(animation.Properties.GetProperty<string>(PropertyDirecton), forwardDirection);
            if (positionOffset != null)
            {
                rect.X += positionOffset.X;
                rect.Y += positionOffset.Y;
            }

            // These loops stop before X2 and Y2; one blocked cell rules the animation out.
            for (var x = rect.X; x < rect.X2; x++)
            {
                for (var y = rect.Y; y < rect.Y2; y++)
                {
                    if (PathNetwork.IsCellBlocked(Cell.GetCell(x, y, 0), Paths.PathNetwork.PathGroups.UnassignedDudes))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}

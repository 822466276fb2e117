/*
 * Picks an idle animation for an animal on the grid and moves the animal to match.
 * FilterAnimations collects the candidates. Outside Collect or Tame jobs, with no worker on the
 * way, a candidate must pass AnimPossible. During those jobs any animation except "walk"
 * qualifies. It then makes a weighted random choice by each candidate's "chance". For the chosen
 * animation, UpdateEntityPosition snaps the model to the pivot corner of the animal's footprint
 * and sets its facing. It then rotates and moves the footprint the way the animation will.
 * AnimPossible runs that same rotation and move on the bounds and checks the result against the
 * enclosure and blocked cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;
using GalsaNia.Core.Game;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public class AnimalAnimationFilter : AnimationFilter
    {
        readonly AnimalDataProvider _animal;
        GameObject _instance;

        protected override GameObject Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Resolved lazily from the owner's renderer, because the prefab instance may
                    // not exist when the filter is constructed.
                    _instance = (_animal.Owner.Renderer as MeshRenderModule).PrefabInstance;
                }

                return _instance;
            }
        }

        public AnimalAnimationFilter(AnimalDataProvider animal, PathNetwork pathNetwork)
        {
            PathNetwork = pathNetwork;
            _animal = animal;
            // GridOffset converts between grid cell coordinates and world positions.
            // UpdateEntityPosition subtracts it to read the cell and adds it back to place the
            // model.
            GridOffset = new Vector3(0.5f, 0, -0.5f);
        }


        public override AutoAnimationAnimConfig FilterAnimations(IEnumerable<AutoAnimationAnimConfig> animations, Vector3 worldForwardDirection)
        {
            AutoAnimationAnimConfig filteredAnimation = null;

            if (_animal.Owner != null)
            {
                float summedChance = 0;

                // World forward is rounded to a grid step and z is negated to give the grid y
                // axis. For example, world (0,0,-1) becomes (0,1), the south case in CalcPivot.
                Vector2 forwardDirection = new Vector2(Mathf.Round(worldForwardDirection.x), -Mathf.Round(worldForwardDirection.z));

                foreach (AutoAnimationAnimConfig animation in animations)
                {
                    // Outside Collect or Tame jobs, and with no worker heading over, a candidate
                    // must fit the enclosure and free cells.
                    if (_animal.Data.CurrentJob != AnimalJob.Collect && _animal.Data.CurrentJob != AnimalJob.Tame && !_animal.WorkerOnTheWay)
                    {
                        if (AnimPossible(animation, forwardDirection))
                        {
                            // Sum up chances
                            summedChance += animation.Properties.GetProperty(PropertyChance, defaultValue: 0f);
                            FilteredAnims.Add(animation);
                        }
                    }
                    // Make sure, we can do all animations in job - except movement!
                    else if (!animation.TargetSate.Equals("walk"))
                    {
                        // Sum up chances
                        summedChance += animation.Properties.GetProperty(PropertyChance, defaultValue: 0f);
                        FilteredAnims.Add(animation);
                    }

                }

                // Weighted pick: rand falls in [0, sum], and chances are subtracted in shuffled
                // order until rand reaches zero. For example, with chances 2 and 3 (sum 5) and
                // rand 3.5, the order (2,3) gives 1.5 and then -1.5, so the second animation is
                // chosen.
                float rand = Random.Range(0, summedChance);

                System.Random shuffler = new System.Random();
                // Shuffling removes any bias from the order in which the candidates arrived.
                foreach(AutoAnimationAnimConfig bla in FilteredAnims.OrderBy(item => shuffler.Next()))
                {
                    rand -= bla.Properties.GetProperty(PropertyChance, defaultValue: 0f);
                    if (rand <= 0)
                    {
                        UpdateEntityPosition(bla, forwardDirection);
                        PrevAnimConf = bla;
                        filteredAnimation = bla;
                        break;
                    }
                }
                // FilteredAnims is static and shared by every filter, so it is emptied after each
                // pick. With no candidates the method returns null.
                FilteredAnims.Clear();
            }
            // Null also results when the animal has no owner.
            return filteredAnimation;
        }

        protected override Point2D CalcPivot(Vector2 direction)
        {
            // The pivot is the footprint corner that leads in the facing direction. North and
            // south are tested before east and west, and a zero direction falls through to (0,0).
            Rectangle2D bounds = _animal.Owner.Spatial.OccupiedCells.Bounds;

            int x = 0;
            int y = 0;
            if (direction.y < 0)
            {
                // N
                x = bounds.X;
                y = bounds.Y;
            }
            else if (direction.y > 0)
            {
                // S
                x = bounds.X2 - 1;
                y = bounds.Y2 - 1;
            }
            else if (direction.x > 0)
            {
                // E
                x = bounds.X2 - 1;
                y = bounds.Y;
            }
            else if (direction.x < 0)
            {
                // W
                x = bounds.X;
                y = bounds.Y2 - 1;
            }

            return new Point2D(x, y);
        }

        protected override void UpdateEntityPosition(AutoAnimationAnimConfig animation, Vector2 forwardDirection)
        {
            Vector3 current = Instance.transform.position - GridOffset;
            Point2D pivot = CalcPivot(forwardDirection);

            // Grid y is negated world z, so the model's cell is compared to the pivot in grid
            // terms.
            var diff = new Vector2(current.x - pivot.X, -current.z - pivot.Y);

            if (Math.Abs(diff.x) > float.Epsilon || Math.Abs(diff.y) > float.Epsilon)
            {
                // A gap of a whole cell or more means the previous animation left the model off
                // its footprint, so it is logged before snapping.
                if(Math.Abs(diff.x) >= 1 || Math.Abs(diff.y) >= 1 )
                {
                    if(PrevAnimConf != null)
                    {
                        Debug.LogWarning(String.Format("[AniAniFil] {0}.{1}.{2} -> {3} diffx:{4} diffy:{5} check direction property!",
                                                       Instance.GetInstanceID(), _animal.Data.TemplateId, PrevAnimConf.Name, animation.Name, diff.x, diff.y));
                    }
                }
                Instance.transform.position = new Vector3(pivot.X, 0, -pivot.Y) + GridOffset;
            }


            float curRotation = 0;
            if (forwardDirection.x > 0 || forwardDirection.x < 0)
            {
                // Facing east (x=1) gives (360+90)%360 = 90 and west (x=-1) gives 270. South is
                // 180 and north stays 0.
                curRotation = (360 + forwardDirection.x * 90)%360;
            }
            else if (forwardDirection.y > 0)
            {
                curRotation = 180;
            }


            float worldRotY = Instance.transform.localRotation.eulerAngles.y;
            var rotDiff = (worldRotY - curRotation) % 360;
            // The local rotation is only rewritten when the current yaw differs from the target.
            // For example, a yaw of 90 against a target of 270 gives a diff of -180, which is
            // rewritten.
            if (Math.Abs(rotDiff) < 350 && Math.Abs(rotDiff) > float.Epsilon || Math.Abs(rotDiff) > 350 && Math.Abs(rotDiff - 360) > float.Epsilon )
            {
                Instance.transform.localRotation = Quaternion.Euler(new Vector3(0, curRotation, 0));
            }

            if (IsRotatingLeftOrRight(animation))
            {
                // Names ending in "Left" turn the footprint -90 about the pivot and names ending
                // in "Right" turn it +90. This is the same turn AnimPossible tested.
                _animal.Owner.Spatial.RotateAround(pivot.X, pivot.Y, IsRotatingLeft(animation) ? -90 : 90);
            }

            Point2D positionOffset = GetPositionOffset(animation.Properties.GetProperty<string>(PropertyDirecton), forwardDirection);
            if (positionOffset != null)
            {
                _animal.Owner.Spatial.Move(positionOffset.X, positionOffset.Y, 0);
            }
        }

        protected override bool AnimPossible(AutoAnimationAnimConfig animation, Vector2 forwardDirection)
        {
            // Animations with no chance, or flagged specialAnimation, are never picked at random.
            if (animation.Properties.GetProperty(PropertyChance, defaultValue: 0f) == 0f ||
                animation.Properties.GetProperty("specialAnimation", defaultValue: false))
                return false;

            Point2D pivot = CalcPivot(forwardDirection);
            // The footprint bounds are put through the same turn and move the animation would
            // apply, so the check covers where the animal ends up.
            Rectangle2D spatial = _animal.Owner.Spatial.OccupiedCells.Bounds.Translated(0, 0, 0);

            if (IsRotatingLeftOrRight(animation))
            {
                spatial.RotateAround90(pivot, IsRotatingLeft(animation) ? -90 : 90);
            }

            Point2D offset = GetPositionOffset(animation.Properties.GetProperty<string>(PropertyDirecton), forwardDirection);
            if (offset != null)
            {
                spatial.X += offset.X;
                spatial.Y += offset.Y;
            }

            CellSet enclosureCells = null;
            if(_animal.Data.Enclosure != null)
            {
                // The enclosure's valid cells are moved to the enclosure owner's cell so they can
                // be compared with the animal's absolute cells.
                enclosureCells = _animal.Data.Enclosure.ValidCells.Translated(_animal.Data.Enclosure.Owner.Spatial.Cell.X
                                                                              , _animal.Data.Enclosure.Owner.Spatial.Cell.Y,
                                                                              0);
            }
   

            // Every cell of the moved footprint must lie in the enclosure, when there is one, and
            // be unblocked for the animal's path groups.
            for (int x = spatial.X; x < spatial.X2; x++)
            {
                for (int y = spatial.Y; y < spatial.Y2; y++)
                {
                    if (enclosureCells != null && !enclosureCells.Contains(Cell.GetCell(x, y, 0)))
                    {
                        return false;
                    }
                    
                    if (PathNetwork.IsCellBlocked(Cell.GetCell(x, y, 0), _animal.UsablePathGroups))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

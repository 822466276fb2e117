/*
 * A path blocker for working places that closes the building's footprint and then reopens, for one
 * path group, either a given set of cells moved to the building's position or the whole footprint.
 * It also keeps the building's animation spots and picks a free one at random, matching the
 * working place type and the building's upgrade stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Paths
{
    public class WorkingPlacePathModule : PathBlockerModule
    {
        private List<AnimationSpotComponent> _animationSpots;
        /// <summary>
        /// Hides the base class fields, so BlockPath here works with these values and not the base
        /// copies.
        /// </summary>
        private new CellSet _validCells;
        private new PathNetwork.PathGroups _pathGroup;

        public WorkingPlacePathModule(PathNetwork pathNetwork, PathNetwork.PathGroups pathGroup = PathNetwork.PathGroups.AssignedDudes, CellSet validCells = null)
            :base(pathNetwork)
        {
            _validCells = validCells;
            _pathGroup = pathGroup;
            _animationSpots = new List<AnimationSpotComponent>();
        }

        public void AddAnimationSpots(IEnumerable<AnimationSpotComponent> spots)
        {
            foreach (var each in spots)
            {
                _animationSpots.Add(each);
            }
        }

        public AnimationSpotComponent GetFreeAnimationSpot(WorkingPlaceType workingPlaceType)
        {
            // Falls back to the "default" spot type when no spot is tagged with this working
            // place's type.
            string spotType = "default";
            if (_animationSpots.Exists((each) => each.ActivityType == workingPlaceType.TypeString))
                spotType = workingPlaceType.TypeString;

            var dataProvider = Owner.GetModule<BuildingDataProvider>();
            var currentLevel = dataProvider != null ? dataProvider.UpgradeStage : 0;

            IEnumerable<AnimationSpotComponent> occupiedSpots;
            // Research buildings only use spots of exactly their current upgrade stage; other
            // buildings use spots of any stage up to the current one.
            if (dataProvider != null && dataProvider.Template.building_type == BuildingType.RESEARCH)
            {
                // Holds the spots that are not occupied and match the type and stage.
                occupiedSpots = _animationSpots.Where((spot) => !spot.Occupied && spot.ActivityType == spotType && spot.UpgradeLevel == currentLevel);
            }
            else
            {
                occupiedSpots = _animationSpots.Where((spot) => !spot.Occupied && spot.ActivityType == spotType && spot.UpgradeLevel <= currentLevel);
            }

            // With several candidates one is picked at random; with none, null is returned.
            if (occupiedSpots.Count() > 1)
            {
                var random = new Random();
                var index = random.Next(0, occupiedSpots.Count());
                return occupiedSpots.ElementAt(index);
            }
            if (occupiedSpots.Count() == 1)
            {
                return occupiedSpots.First();
            }
            return null;
        }

        protected override void BlockPath()
        {
            var gameObj = Owner.GetModule<GameObjectDefinition>();
            // When the definition lists its own blocking cells, the base class blocking is used
            // instead.
            if(gameObj != null && gameObj.blockingCells != null)
            {
                base.BlockPath();
                return;
            }

            // Clearing every group first means the step below opens only the chosen cells, and
            // only for this module's group.
            _pathNetwork.SetInaccessibleCells(Owner.Spatial.OccupiedCells, PathNetwork.PathGroups.All);
            // The valid cells are relative to the building, so they are moved by its position;
            // statically blocked cells stay closed.
            _pathNetwork.SetAccessibleCells(_validCells != null ? _validCells.Translated((int) Owner.Spatial.X, (int) Owner.Spatial.Y, 0) : Owner.Spatial.OccupiedCells, _pathGroup);
        }
    }
}

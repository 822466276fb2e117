/*
 * Gathering place attached to an entity: it holds animation spots that stonies can occupy and
 * reacts when its owner is moved. When a move of the owner starts, each stonie on a spot gets an
 * idle job and is remembered. Once the owner has been moved, those stonies have their current job
 * cancelled and their agent advanced. The constructor subscribes to both messages, and each
 * handler ignores entities other than Owner.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Park.Messages;
using Alvario.Stonies.Messages;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Paths
{
    public class GatheringPlaceModule : IGameEntityModule
    {
        private List<AnimationSpotComponent> _animationSpots;
        private IMessageBus _messageBus;

        /// <summary>
        /// Stonies that stood on spots when the current move started. EntityEnteredMoveMode creates
        /// the list and EntityWasMoved empties it.
        /// </summary>
        private ICollection<GameEntity> _oldStonies;

        public GatheringPlaceModule(IMessageBus messageBus)
        {
            _animationSpots = new List<AnimationSpotComponent>();

            _messageBus = messageBus;
            _messageBus.Subscribe<MoveEntityStartedMessage>(EntityEnteredMoveMode);
            _messageBus.Subscribe<GameEntityMovedMessage>(EntityWasMoved);
        }

        public GameEntity Owner { get; set; }

        public void AddAnimationSpots(IEnumerable<AnimationSpotComponent> spots)
        {
            foreach (var spot in spots)
            {
                _animationSpots.Add(spot);
                // Back-reference so that each spot knows its gathering place. Adding the same spot
                // twice lists it twice.
                spot.GatheringPlace = this;
            }
        }

        public bool HasPlace()
        {
            return _animationSpots.Any(spot => !spot.Occupied);
        }

        public AnimationSpotComponent GetFreeAnimationSpot()
        {
            // Returns null when every spot is occupied, the same case in which HasPlace returns
            // false.
            return _animationSpots.FirstOrDefault(spot => !spot.Occupied);
        }

        private void EntityWasMoved(GameEntityMovedMessage gameEntityMovedMessage)
        {
            if (gameEntityMovedMessage.GameEntity != Owner)
            {
                return;
            }

            // EntityEnteredMoveMode must have run for the same owner first, because it creates
            // this list.
            foreach (var stonie in _oldStonies)
            {
                stonie.GetModule<AgentModule>().CancelCurrentJob();
                stonie.GetModule<AgentModule>().Advance(0);
            }

            _oldStonies.Clear();
        }

        private void EntityEnteredMoveMode(MoveEntityStartedMessage moveEntityStartedMessage)
        {
            if (moveEntityStartedMessage.GameEntity != Owner)
            {
                return;
            }

            // A fresh list on each move start, so only the stonies present at this move are kept.
            _oldStonies = new List<GameEntity>();

            foreach (AnimationSpotComponent spot in _animationSpots)
            {
                GameEntity stonie = spot.Stonie;
                if (stonie == null)
                {
                    continue;
                }

                stonie.GetModule<AgentModule>().AddBehaviourJob(new IdleJob(), true);
                _oldStonies.Add(stonie);
            }
        }

        public ICollection<AnimationSpotComponent> GetAnimationSpots()
        {
            // Returns the live list rather than a copy, so changes made by callers affect this
            // module.
            return _animationSpots;
        }
    }
}

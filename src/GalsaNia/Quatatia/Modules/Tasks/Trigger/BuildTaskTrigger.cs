/*
 * Task triggers that react to entities being built or moved. The base class subscribes to both
 * messages and passes xpGained as true for built messages and false for moved ones. CheckTrigger
 * rejects moves when _atXpGainOnly is set. Subclasses narrow the check by entity type or building
 * type, read from the entity's data provider modules.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Construction.Park;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Trigger
{
    public abstract class BuildTaskTrigger : BaseTaskTrigger
    {
        protected bool _atXpGainOnly;

        public BuildTaskTrigger(IMessageBus messageBus, bool atXpGainOnly)
            : base()
        {
			_atXpGainOnly = atXpGainOnly;
            // Both handlers share the name OnEntityBuilt, and the message type picks the overload.
            // Built messages pass xpGained true, and moved messages pass false.
            AddSubscription(messageBus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
			AddSubscription(messageBus.Subscribe<GameEntityMovedMessage>(OnEntityBuilt));
		}

		private void OnEntityBuilt(GameEntityMovedMessage msg)
        {
            if (CheckTrigger(msg.GameEntity, false))
            {
                Trigger();
            }
        }

		private void OnEntityBuilt(GameEntityBuiltMessage msg)
		{
			if (CheckTrigger(msg.GameEntity, true))
			{
				Trigger();
			}
		}

		protected virtual bool CheckTrigger(GameEntity entity, bool xpGained)
		{
			// For example, with _atXpGainOnly true, a moved message is rejected here.
			if (_atXpGainOnly && !xpGained)
			{
				return false;
			}
			return true;
		}
	}

	public class BuildEnclosureTaskTrigger : BuildTaskTrigger
    {
        protected int _cardCategory;
        public BuildEnclosureTaskTrigger(IMessageBus messageBus, int category)
            : base(messageBus, false)
        {
            _cardCategory = category;
        }

        protected override bool CheckTrigger(GameEntity entity, bool xpGained)
        {
            if (!base.CheckTrigger(entity, xpGained))
            {
                return false;
            }

            return false;
        }
    }

	public class BuildDecorationTaskTrigger : BuildTaskTrigger
	{
		protected int _cardCategory;
		public BuildDecorationTaskTrigger(IMessageBus messageBus, int category, bool atXpGainOnly)
			: base(messageBus, atXpGainOnly)
		{
			_cardCategory = category;
		}

		protected override bool CheckTrigger(GameEntity entity, bool xpGained)
		{
			if (!base.CheckTrigger(entity, xpGained))
			{
				return false;
			}

			return false;
		}
	}

	public class BuildTypeTaskTrigger : BuildTaskTrigger
    {
        /// <summary>
        /// Matched against ParkObjectDataProvider.GameEntityType.
        /// </summary>
        protected GameEntityType _entityType;
        public BuildTypeTaskTrigger(IMessageBus messageBus, GameEntityType entityType)
            : base(messageBus, false)
        {
            _entityType = entityType;
        }

        protected override bool CheckTrigger(GameEntity entity, bool xpGained)
        {
            if (!base.CheckTrigger(entity, xpGained))
            {
                return false;
            }

			// A moved message always passes xpGained false, so this trigger fires only for built
			// entities that have a ParkObjectDataProvider of the configured type.
			if (xpGained)
			{
				ParkObjectDataProvider parkObjectDataProvider = entity.GetModule<ParkObjectDataProvider>();
				if (parkObjectDataProvider != null)
				{
					if (_entityType == parkObjectDataProvider.GameEntityType)
					{
						return true;
					}
				}
			}

            return false;
        }
    }

	public class BuildBuildingTypeTaskTrigger : BuildTaskTrigger
	{
        /// <summary>
        /// Matched against BuildingDataProvider.BuildingType.
        /// </summary>
        private BuildingType _buildingType;

		public BuildBuildingTypeTaskTrigger(IMessageBus messageBus, BuildingType buildingType, bool atXpGainOnly)
			: base(messageBus, atXpGainOnly)
		{
			_buildingType = buildingType;
		}

		protected override bool CheckTrigger(GameEntity entity, bool xpGained)
		{
			if (!base.CheckTrigger(entity, xpGained))
			{
				return false;
			}
            // An entity without a BuildingDataProvider is rejected. With atXpGainOnly false, a
            // moved building of the right type also fires.
            var buildingDataProvider = entity.GetModule<BuildingDataProvider>();
            if (buildingDataProvider != null)
            {
                if (_buildingType == buildingDataProvider.BuildingType)
                {
                    return true;
                }
            }
			return false;
		}
	}
}

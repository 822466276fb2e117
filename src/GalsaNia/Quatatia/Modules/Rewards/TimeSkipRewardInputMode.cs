using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Rewards.TimeSkip;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    // ReSharper disable once InheritdocConsiderUsage
    /// <summary>
    /// This input Mode allows the user to use a time skips on a building.
    /// </summary>
    public class TimeSkipRewardInputMode : IInputMode
    {
        /// <summary>
        /// Submits this instance.
        /// </summary>
        public Action<GameEntity> OnSubmit;

        /// <summary>
        /// Called if the user does not choose any entity.
        /// </summary>
        public Action OnDecline;

        private readonly VOReward _reward;
        private TimeSkipType _timeSkipType;
        private IEnumerable<GameEntity> _possibleEntities;
        private IEnumerable<GameEntity> _validEntities;
        private readonly GameEntity _activator;
        private GameEntity _selectedEntity;
        private readonly IMessageBus _messageBus;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSkipRewardInputMode"/> class.
        /// </summary>
        /// <param name="reward">The reward.</param>
        /// <param name="activator">The activator.</param>
        public TimeSkipRewardInputMode(VOReward reward, GameEntity activator)
        {
            _reward = reward;
            _activator = activator;
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }

        /// <summary>
        /// This function is called before the input mode is set.
        /// Prepare the input mode in this method. 
        /// </summary>
        public void Start()
        {
            // Runs first because GetEntitiesForSkipType also sets _timeSkipType, which the started
            // message at the end of this method publishes.
            _possibleEntities = GetEntitiesForSkipType();
            // This query is lazy, so TimeSkipUsable is checked again each time _validEntities is
            // enumerated: by Count, First, Contains and the highlight message.
            _validEntities = _possibleEntities.Where(e => e.GetModule<ITimeSkipable>().TimeSkipUsable());

            HighlightValidEntities();
            ShowHint();

            // Focus is only sent when something is valid, because First would throw on an empty
            // sequence.
            if (_validEntities.Count() > 0)
            {
                _messageBus.Publish(new FocusMessage(_validEntities.First().Spatial.Cell, this));
            }

            // For a skip type other than "baby_birth", _timeSkipType keeps its default value here.
            _messageBus.Publish(new TimeSkipInputModeStartedMessage(this, _timeSkipType));
        }

        /// <summary>
        /// Called when an Entity has been selected for reward token activation.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void OnEntitySelected(GameEntity entity)
        {
            // Tapping the entity that granted the reward cancels the mode.
            if (entity == _activator)
            {
                ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.Cancel);
            }

            // Entities that are not usable at tap time are ignored, and the mode stays active.
            if (_validEntities.Contains(entity))
            {
                // Stored before stopping, because Commit hands _selectedEntity to OnSubmit.
                _selectedEntity = entity;
                ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.Commit);
            }
        }

        /// <summary>
        /// Cancel the current selection and cancel the input mode.
        /// </summary>
        public void Cancel()
        {
            // Cancel and Commit do the same cleanup and differ only in which callback they invoke.
            RemoveHighlighting();
            HideHint();
            _messageBus.Publish(new TimeSkipInputModeEndedMessage(this));
            // OnDecline is optional; without a listener, cancelling only cleans up.
            if (OnDecline != null)
            {
                OnDecline();
            }
        }

        /// <summary>
        /// Commits the currently selected Entity and stop the input mode.
        /// </summary>
        public void Commit()
        {
            RemoveHighlighting();
            HideHint();
            _messageBus.Publish(new TimeSkipInputModeEndedMessage(this));
            // If Commit runs without a prior selection, OnSubmit receives null.
            if (OnSubmit != null)
            {
                OnSubmit(_selectedEntity);
            }
        }

        private void HighlightValidEntities()
        {
            // Arrows are placed with a vertical offset of 240 above each valid entity.
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, _validEntities, null, null,new Vector3(0f, 240f)));
        }

        private void RemoveHighlighting()
        {
            // Publishing with only the sender and no entities is how the arrows are removed.
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this));
        }

        /// <summary>
        /// Returns all Entity with the correct type and evolution level.
        /// </summary>
        public IEnumerable<GameEntity> GetEntitiesForSkipType()
        {
            var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            // The Dictionary indexer throws KeyNotFoundException if the reward has no "skip_type"
            // parameter.
            switch (_reward.Params["skip_type"])
            {
                case "baby_birth":
                    _timeSkipType = TimeSkipType.BabyBirth;
                    // Only buildings in the player's own park that have the module and accept
                    // BabyBirth; usability is filtered separately in Start.
                    return instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS)
                        .Where(e => e.HasModule<ITimeSkipable>() &&
                               e.GetModule<ITimeSkipable>().ValidTimeSkipTypes.Contains(TimeSkipType.BabyBirth));
                // Unknown skip types give an empty list, so nothing is highlighted and no entity
                // can be committed.
                default:
                    return new List<GameEntity>();
            }
        }

        private void ShowHint()
        {
            var config = new HintConfig(
                "timeskip_mode",
                Loca.Get("hint_timeskip_inputmode"),
                priority:HintPriority.Normal);

            _messageBus.Publish(new ShowHintMessage(this, config));
        }

        private void HideHint()
        {
            // The id must match the one given to HintConfig in ShowHint, or the hint stays
            // visible.
            _messageBus.Publish(new HideHintMessage(this, "timeskip_mode"));
        }

        #region IInputMode implementation

        /// <summary>
        /// Does the current input mode need the viewport
        /// to scroll when the user tap's a cell that is on screens border.
        /// </summary>
        /// <value><c>true</c> if [should scroll at border]; otherwise, <c>false</c>.</value>
        public bool ShouldScrollAtBorder
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether is a HotZone.
        /// </summary>
        /// <returns><c>true</c> if the specified cell is hot zone; otherwise, <c>false</c>.</returns>
        /// <param name="cell">Cell.</param>
        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        /// <summary>
        /// Called on an click on cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        public void OnClicked(Cell cell)
        {
            // A tap on an empty cell cancels the mode; taps on entities go to OnEntitySelected
            // instead.
            ServiceLocator.Instance.GetService<IInputManager>().StopInputMode(InputModeStop.Cancel);
        }

        /// <summary>
        /// Called on a down.
        /// </summary>
        /// <param name="entity">Entity.</param>
        public void OnEntityHeldDown(GameEntity entity)
        {
        }

        /// <summary>
        /// Sets the current cell.
        /// </summary>
        /// <param name="cell">Cell.</param>
        public void SetCurrentCell(Cell cell)
        {
        }

        /// <summary>
        /// On or our of the park.
        /// </summary>
        /// <param name="down">If set to <c>true</c> down.</param>
        /// <param name="cell">Cell.</param>
        public void SetDown(bool down, Cell cell)
        {
        }

        #endregion
    }
}

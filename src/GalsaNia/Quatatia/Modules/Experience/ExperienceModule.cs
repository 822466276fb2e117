/*
 * Tracks and changes one game entity's experience, held in a VOExperience that it mutates
 * directly. Gain scales the incoming amount by the bonus factor, caps it at Max and adds the
 * points of every level crossed. It then recomputes the level and publishes an
 * ExperienceChangedMessage holding a before-snapshot and the live object. After that it publishes
 * a collect effect rising above the owner's cell and queues an idle job. Use spends points and
 * publishes the same message. When the effect finishes, an owner that still has an AgentModule is
 * interrupted with a happy animation.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Experience.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Experience
{
    public class ExperienceModule : IGameEntityModule
    {
        private readonly IMessageBus _messageBus;
        private readonly IExperienceLevelProvider _experienceLevelProvider;
        private readonly VOExperience _experience;

        public ExperienceModule(
            VOExperience experience,
            IMessageBus messageBus,
            IExperienceLevelProvider experienceLevelProvider
        )
        {
            _experience = experience;
            _messageBus = messageBus;
            _experienceLevelProvider = experienceLevelProvider;
            // The level is derived at construction, so Level reflects the loaded experience before
            // any Gain.
            UpdateCurrentLevel();
        }

        public GameEntity Owner { get; set; }

        public void UpdateCurrentLevel()
        {
            IExperienceLevelInfo currentLevelInfo = _experienceLevelProvider.GetExperienceLevelInfo(_experience);
            // If the provider finds no level info, Level keeps its previous value.
            if (currentLevelInfo != null)
            {
                _experience.Level = currentLevelInfo.Level;
            }
        }

        public bool CanGain()
        {
            return _experience.Current < _experience.Max;
        }

        public void Gain(float experience)
        {
            if (CanGain())
            {
                // Amount actually gained, clamped so Current never exceeds Max: with Current 90,
                // Max 100, experience 8 and BonusFactor 1.5, floor(12) gives 102, capped to 100,
                // so 10 is gained.
                ulong experienceToGain = System.Math.Min(
                    _experience.Current + (ulong) System.Math.Floor(experience * _experience.BonusFactor),
                    _experience.Max
                ) - _experience.Current;

                // The snapshot is taken before any change, so the level lookup and the message can
                // compare old and new values.
                IExperienceInfo oldValues = new ExperienceInfo(_experience);

                _experience.Current += experienceToGain;
                // Each level the provider reports between old and new values adds its points to
                // both spendable Points and the running PointsTotal.
                foreach (IExperienceLevelInfo information in _experienceLevelProvider.GetExperienceLevels(oldValues, _experience))
                {
                    _experience.Points += information.ExperiencePoints;
                    _experience.PointsTotal += information.ExperiencePoints;
                }

                UpdateCurrentLevel();

                _messageBus.Publish(new ExperienceChangedMessage(this,Owner, oldValues, _experience));

                // Cell Y is negated for the world Z axis; the effect travels from height 0 to
                // height 2 above the owner's cell, both mapped into UI space.
                var fromWorld = WorldGUIUtils.World2UIPosition(
                    new Vector3(Owner.Spatial.Cell.X, 0f, -Owner.Spatial.Cell.Y), "UI - Infos/Pins"
                );
                var toWorld = WorldGUIUtils.World2UIPosition(
                    new Vector3(Owner.Spatial.Cell.X, 2f, -Owner.Spatial.Cell.Y), "UI - Infos/Pins"
                );
                
                var effect = new CollectEffect(
                        IconUtils.GetIcon("icon_experience"),
                        fromWorld,
                        toWorld,
                        (int)experienceToGain);
                
                effect.SetOnDoneCallback(OnCollectEffectDone);
                _messageBus.Publish(new EffectMessage(this,effect));
                
                Owner.GetModule<AgentModule>().AddBehaviourJob(new IdleJob(), true);
            }
        }

        public bool CanUse(uint points)
        {
            return _experience.Points >= points;
        }

        /// <summary>
        /// Nothing changes and no message is sent when fewer points are available than requested;
        /// this guard keeps the unsigned Points from wrapping below zero.
        /// </summary>
        public void Use(uint points)
        {
            if (CanUse(points))
            {
                IExperienceInfo oldValues = new ExperienceInfo(_experience);
                _experience.Points -= points;

                _messageBus.Publish(new ExperienceChangedMessage(this,Owner, oldValues, _experience));
            }
        }

        private void OnCollectEffectDone()
        {
            // The owner may be cleared or may lack an AgentModule by the time the effect ends, so
            // both are checked before the current job is interrupted.
            if (Owner != null && Owner.HasModule<AgentModule>() )
            {
                Owner.GetModule<AgentModule>().InterruptedCurrentJob(new SpecialAnimationJob("happy", false));
            }
        }
    }
}

/*
 * Attaches one production slot to a game entity and serves it to the employee, job, potion and
 * simulation systems. Most answers come from the wrapped VOProductionSlot and its chosen
 * conversion: work time, durability loss, experience, food, icons and whether a job is available.
 * Potions are checked for type, timing, target and group clashes before a time-skip or output
 * command runs. Each simulation update keeps a looping particle effect in step with whether an
 * output potion is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;

using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Potions.Commands;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;

using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Util;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using static GalsaNia.Quatatia.Modules.Paths.PathNetwork;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;




using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionSlotModule : IGameEntityModule, IWorkingPlace, IJobProvider, IPotionHandler, ISimulationListener
    {
        /// <summary>
        /// Members that read ProductConversion without a check expect a conversion to be set.
        /// </summary>
        private VOProductionSlot _slot;

        public ProductionSlotModule(VOProductionSlot slot)
        {
            this._slot = slot;
        }

        public GameEntity Owner { get; set; }
		public bool IsWorkerWalking { get; set; }
        public IWorkingPlaceTemplate WorkingPlaceTemplate { get { return _slot.ProductConversion; } }

        public IWorkingPlaceData WorkingPlaceData
        {
            get { return _slot; }
        }

        public IProductionSlot Slot {  get { return _slot; } }
        public WorkingPlaceType WorkingPlaceType { get { return WorkingPlaceType.PRODUCTION_SLOT; } }
        public PathNetwork.PathGroups AllowedPathGroups { get { return PathGroups.UnassignedDudes | PathGroups.Enclosure | PathGroups.EnclosureEntrance; } }

        public string WorkingPlaceId { get { return (string)_slot.Id; } }
        /// <summary>
        /// Falls back to "production" when no conversion is set.
        /// </summary>
        public string WorkingPlaceName { get { return _slot.ProductConversion != null ? _slot.ProductConversionId.Value : "production"; } }

        /// <summary>
        /// The base work time is the conversion duration times the slot quantity, e.g. 30 s times 4
        /// gives 120 s, passed along with the bonus to WorkingPlace.UpdateWorkTime.
        /// </summary>
        public void UpdateWorkTime(float workBonus)
        {
            WorkingPlace.UpdateWorkTime(this, workBonus, _slot.ProductConversion.Duration * _slot.Quantity);
        }

        /// <summary>
        /// Loss grows linearly with time: a rate of 0.1 over 50 s gives 5.
        /// </summary>
        public float GetDurabilityLoss(float workTimeSeconds)
        {
            return _slot.ProductConversion.DurabilityLoss * workTimeSeconds;
        }

        public float GetDurabilityLossUnits()
        {
            return _slot.ProductConversion.DurabilityLoss;
        }

        public float GetExperienceGain(float workTimeSeconds)
        {
            // The per-second gain is further scaled by the configured production_xp_multiplier
            // constant.
            return _slot.ProductConversion.ExperienceGain*workTimeSeconds* Const.Get("production_xp_multiplier");
        }

        public int GetNeededFood()
        {
            // Food need scales with quantity and is zero when nothing is planned.
            return _slot.ProductConversion != null ? _slot.Quantity * _slot.ProductConversion.NeededFood : 0;
        }

        public IEnumerable<IProductConversionEntry> ProductResults { get { return _slot.ProductConversion.ProductResults; } }

        public EpochTime CompletionTime { get { return _slot.CompletionTime; } }
        /// <summary>
        /// A production slot takes a single worker.
        /// </summary>
        public int MaxWorkers { get { return 1; } }
        public float WorkBonus { get { return _slot.WorkBonus; } }

        public void PlayStateEffect()
        {
            if (Owner.HasModule<AnimationModule>())
            {
                Owner.GetModule<AnimationModule>().SetActivity("producing");
            }
        }

        public void ResetStateEffect()
        {
            if (Owner.HasModule<AnimationModule>())
            {
                Owner.GetModule<AnimationModule>().SetActivity("default");
            }
        }

        /// <summary>
        /// Reports Food as soon as any result product is in the Food category; otherwise, or
        /// without a conversion, None.
        /// </summary>
        public WorkingPlaceResultType ResultType
        {
            get
            {
                if (_slot.ProductConversion != null)
                {
                    foreach (var entry in _slot.ProductConversion.ProductResults)
                    {
                        if (entry.Product.Categories.Contains(ProductCategory.Food))
                        {
                            return WorkingPlaceResultType.Food;
                        }
                    }
                }

                return WorkingPlaceResultType.None;
            }
        }

        /// <summary>
        /// No conversion means not planned, and a conversion that has not started means not
        /// started; only a started slot accepts a job.
        /// </summary>
        public HasJobResultType HasJob(IEnumerable<ActivityType> jobType)
        {
            if (_slot.ProductConversion == null)
                return ProductionHasJobType.ProductionNotPlanned;

            if (!_slot.Started)
                return ProductionHasJobType.ProductionNotStarted;

            return HasJobResultType.Accept;
        }

        /// <summary>
        /// Shows the hint matching the two production causes: the selection window when nothing is
        /// planned, the ingame info when not started. Any other cause returns false.
        /// </summary>
        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            if (cause == ProductionHasJobType.ProductionNotPlanned)
            {
                bus.Publish(new Navigate(this, typeof (ProductionWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                    new ProductionWindowAction(Owner.GetModule<BuildingDataProvider>(), ProductionWindowState.Selection), true));
                return true;
            }

            if (cause == ProductionHasJobType.ProductionNotStarted)
            {
                bus.Publish(new ShowIngameInfoMessage(this, typeof (ProductionIngameInfo), Owner, true));
                return true;
            }

            return false;
        }

        public void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {
            if (Owner.HasModule<AnimationModule>())
            {
                var animationModule = Owner.GetModule<AnimationModule>();
                if (animationModule.IsSlaveController)
                {
                    animationModule.SetMasterController(masterController);
                }
            }
        }

        /// <summary>
        /// The icon is the first result's skin; the label is the first result's quantity times the
        /// slot quantity, e.g. 2 per batch and 3 batches gives "6x".
        /// </summary>
        public ContextMenuButtonConfig GetJobButtonConfig()
        {
            return new ContextMenuButtonConfig
            {
                Icon = GetIcons().FirstOrDefault(),
                Label = ProductResults.First().Quantity * _slot.Quantity + "x"
            };
        }

        public IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return null;
        }

        #region ICitizenJobTracker implementation

        /// <summary>
        /// Experience is the whole number of seconds, rounded down.
        /// </summary>
        public ulong GetExperience(float time)
        {
            return (ulong) Math.Floor(time);
        }

        public IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            var result = new List<string>();
            foreach (var entry in ProductResults)
            {
                result.Add(entry.Product.Skin);
            }
            return result;
        }

        #endregion


        #region IPotionHandler implementation

        /// <summary>
        /// Fixed value matched against an effect's ValidTargets; the setter ignores assignments.
        /// </summary>
        public string PotionTargetType
        {
            get
            {
                return "production";
            }
            set { }
        }

        private ParticleVisualEffect _potionParticleEffect;

        /// <summary>
        /// Accepts only time-skip or output effects with a positive amount, on a slot whose
        /// completion time exists and is not past, where the effect targets "production". If the
        /// effect lists explicit targets, they must include this conversion's building id. It
        /// refuses when a potion already on the slot has an effect in the same non-empty group.
        /// </summary>
        public bool CanHandlePotion(IPotionEffect effect)
        {
            if (effect.Type != PotionEffectType.TimeSkip && effect.Type != PotionEffectType.Output)
            {
                return false;
            }

            if (_slot.CompletionTime == null)
            {
                return false;
            }

            // A completion time earlier than now means production is done, so no potion applies.
            if (_slot.CompletionTime - EpochTime.NOW() < 0)
            {
                return false;
            }

            if (effect.Amount <= 0.0f)
            {
                return false;
            }

            if (effect.ValidTargets == null || !effect.ValidTargets.Contains(PotionTargetType))
            {
                return false;
            }

            if (effect.ExplicitTargets != null && effect.ExplicitTargets.Count > 0)
            {
                if (!effect.ExplicitTargets.Contains(_slot.ProductConversion.BuildingId))
                {
                    return false;
                }
            }

            if ( _slot.PotionIds != null )
            {
                var productManager = ServiceLocator.Instance.GetService<IProductManager>();
                foreach ( var potionId in _slot.PotionIds )
                {
                    var potionProduct = productManager.GetTemplate(potionId);
                    // Null or empty groups never clash, so ungrouped effects can stack.
                    if( potionProduct.HasExtensionData<IPotionEffects>() &&
                        potionProduct.GetExtensionData<IPotionEffects>().PotionEffects.Any(
                        e => e.Group != null && !e.Group.Equals(string.Empty) && e.Group.Equals(effect.Group)))
                    {
                        return false;
                    }
                }
            }
          
            return true;
        }

        public void HandlePotion(IUserProduct product, IPotionEffect effect)
        {
            // Dispatches to the command for the effect type; other types do nothing.
            if ( effect.Type == PotionEffectType.TimeSkip )
            {
                var command = new UseProductionTimeSkipPotionCommand(product, effect, this, PotionTargetType);
                command.Execute();
            }
            else if ( effect.Type == PotionEffectType.Output )
            {
                var command = new UseProductionOutputBoostPotionCommand(product, effect, this, PotionTargetType);
                command.Execute();
            }
        }

        #endregion

        public void CheckPotionParticleEffect()
        {
            //Wenn Entities gerade gestartet werden kann Slot.PotionIds null sein
            if(_slot.PotionIds != null)
            {
                // The effect is created once, only when an output potion is applied; it is removed
                // only when PotionIds becomes null again.
                if (_potionParticleEffect == null && OutputPotionApplied())
                {
                    float accumX, accumY;
                    // Centres the effect on the occupied cells, mapping grid Y to negative world
                    // Z, with a half-unit offset down and back.
                    Owner.Spatial.OccupiedCells.CalcBarycenter(out accumX, out accumY);
                    var position = new Vector3(accumX, 0, -accumY) + new Vector3(0, -0.5f, -0.5f);
                    var scale = new Vector3(5.0f, 1.0f, 5.0f);
                    _potionParticleEffect = new ParticleVisualEffect(position, scale, "PotionsEffectLooping");
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, _potionParticleEffect));
                }
            }
            else if(_potionParticleEffect != null)
            {
                _potionParticleEffect.Remove();
                _potionParticleEffect = null;
            }

        }

        /// <summary>
        /// True when any potion on the slot has an output effect.
        /// </summary>
        private bool OutputPotionApplied()
        {
            if (_slot.PotionIds != null)
            {
                var productManager = ServiceLocator.Instance.GetService<IProductManager>();
                foreach (var potionId in _slot.PotionIds)
                {
                    var potionProduct = productManager.GetTemplate(potionId);
                    if (potionProduct.HasExtensionData<IPotionEffects>())
                    {
                        if (potionProduct.GetExtensionData<IPotionEffects>().PotionEffects.Any(e => e.Type == PotionEffectType.Output))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region ISimulationListener implementation

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Runs the particle check on every simulation update; AdvanceSimulation does nothing
            // here.
            CheckPotionParticleEffect();
        }

        #endregion
    }
}

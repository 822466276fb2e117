/*
 * Models a material supplier as a working place with one worker. Its count of quarries left drives
 * the job checks, work duration, food, durability, experience and renderer state. The constructor
 * links each product template once so later reads of categories and skins work. On every
 * simulation update, UpdateSimulation shows or hides the finish pin, UpdateState picks among the
 * empty, empty_finished and default renderer states, and CheckPotionParticleEffect adds or removes
 * the looping potion effect. A potion must pass CanHandlePotion's checks on type, running work,
 * target and group before HandlePotion passes it to a command.
 */
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Food;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Potions.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.PlayerHelp;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Extensions;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.EvoLevel;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class MaterialSupplierDataProvider : WorkingPlace<VOMaterialSupplierTemplate, VOMaterialSupplier>,
        ISimulationListener, IJobProvider, IVisualStateProvider, IPotionHandler
    {
        private IMessageBus _messageBus;
        /// <summary>
        /// Number of entities covering this supplier; the property keeps it at zero or above.
        /// </summary>
        private int _coveredByEntitiesCount;
        /// <summary>
        /// The looping effect shown while an output potion is applied; at most one is created, and
        /// it is dropped when the potion ids are reset.
        /// </summary>
        private ParticleVisualEffect _potionParticleEffect;
        public MaterialSupplierDataProvider(GameEntity owner, VOMaterialSupplierTemplate template,
            VOMaterialSupplier supplier, IMessageBus bus, IProductManager productManager) : base(owner, template,
            supplier, GameEntityTypeStone.MATERIAL_SUPPLIER)
        {
            _messageBus = bus;
            // Starts the drop bonus at 1 on every construction, whatever the loaded data held.
            Data.DropBonus = 1f;
            updateAction = "updateMaterialSupplier";

            // Links each loot entry to its product template; ResultType, GetIcons and the info
            // module's Icon read ProductTemplate and rely on this having run.
            foreach (var loot in Template.Products)
            {
                loot.ProductTemplate = productManager.GetTemplate(loot.product_id);
            }
        }

        public int CoveredByEntitiesCount
        {
            get { return _coveredByEntitiesCount; }
            // Negative values are clamped, so setting -3 stores 0.
            set { _coveredByEntitiesCount = value < 0 ? 0 : value; }
        }

        public HasJobResultType HasJob(IEnumerable<ActivityType> types)
        {
            // The checks run in order, so an exhausted supplier reports NoMaterialLeft even when
            // the tool is also missing, and running work is only reported once material and tools
            // pass.
            if (data.quarries_left <= 0)
            {
                return SupplierHasJobType.NoMaterialLeft;
            }

            // Passes when at least one product's activity types are met by the offered types; an
            // empty product list gives MissingTool.
            if (!Template.Products.Any(product => product.activity_types.IsMet(types)))
            {
                return HasJobResultType.MissingTool;
            }

            if (data.CompletionTime != null)
            {
                return SupplierHasJobType.WorkIsInProgress;
            }

            return HasJobResultType.Accept;
        }

        /// <summary>
        /// For the two supplier-specific causes, shows a red scrolling message over the entity's
        /// center cell and returns true; any other cause returns false so the caller can handle it.
        /// </summary>
        public bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus)
        {
            if (cause == SupplierHasJobType.WorkIsInProgress)
            {
                bus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("work_in_progress_scrolling_message"),
                    Color.red, Owner.Spatial.CenterCell));
                return true;
            }

            if (cause == SupplierHasJobType.NoMaterialLeft)
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("material_supplier_empty_scrolling_message"),
                    Color.red, Owner.Spatial.CenterCell));
                return true;
            }

            return false;
        }

        #region implemented abstract members of WorkingPlace

        public override WorkingPlaceResultType ResultType
        {
            get
            {
                // Food when any product carries the Food category, otherwise None; this needs the
                // product templates linked in the constructor.
                if (Template.Products.Any(e => e.ProductTemplate.Categories.Contains(ProductCategory.Food)))
                {
                    return WorkingPlaceResultType.Food;
                }
                return WorkingPlaceResultType.None;
            }
        }

        public override IWorkingPlaceTemplate WorkingPlaceTemplate
        {
            get { return Template; }
        }

        public override IWorkingPlaceData WorkingPlaceData
        {
            get { return Data; }
        }

        public override WorkingPlaceType WorkingPlaceType
        {
            get { return WorkingPlaceType.MATERIAL_SUPPLIER; }
        }

        public override PathNetwork.PathGroups AllowedPathGroups
        {
            get
            {
                return (PathNetwork.PathGroups.UnassignedDudes | PathNetwork.PathGroups.Enclosure |
                                PathNetwork.PathGroups.EnclosureEntrance);
            }
        }

        public override int MaxWorkers
        {
            get { return 1; }
        }

        /// <summary>
        /// The remaining work covers every quarry left, so a quarry duration of 30 with 4 quarries
        /// left gives 120.
        /// </summary>
        protected override float GetWorkDuration()
        {
            return Template.QuarryDuration * Data.quarries_left;
        }

        /// <summary>
        /// Normalizes the elapsed work time against the full remaining duration and the working
        /// option, then scales the template's loss by that and by the option factor.
        /// </summary>
        public override float GetDurabilityLoss(float workTimeSeconds)
        {
            float normalizedTime = WorkingPlace.GetNormalizedWorkTime(Data.quarries_left * Template.QuarryDuration,
                workTimeSeconds, Data.WorkingOption);
            return WorkingPlaceTemplate.DurabilityLoss * normalizedTime *
                   WorkingOption.GetFactor(Data.WorkingOption);
        }

        /// <summary>
        /// Same scaling as the durability loss, applied to the template's experience gain.
        /// </summary>
        public override float GetExperienceGain(float workTimeSeconds)
        {
            float normalizedTime = WorkingPlace.GetNormalizedWorkTime(Data.quarries_left * Template.QuarryDuration,
                workTimeSeconds, Data.WorkingOption);
            return WorkingPlaceTemplate.ExperienceGain * normalizedTime *
                   WorkingOption.GetFactor(Data.WorkingOption);
        }

        public override IEnumerable<IWorkingOption> GetWorkingOptions()
        {
            return WorkingOption.CreateOptions((int)GetWorkDuration(), 4);
        }

        /// <summary>
        /// Food scales with the quarries left, so 2 per quarry with 5 left needs 10.
        /// </summary>
        public override int GetNeededFood()
        {
            return WorkingPlaceTemplate.NeededFood * Data.quarries_left;
        }

        public override void InitializeSlaveAnimationController(AutoAnimationController masterController)
        {
            // Links only when the entity has an animation module that is a slave controller;
            // otherwise nothing happens.
            if (Owner.HasModule<AnimationModule>())
            {
                var anim = Owner.GetModule<AnimationModule>();
                if (anim.IsSlaveController)
                {
                    anim.SetMasterController(masterController);
                }
            }
        }

        /// <summary>
        /// Returns one skin per product in template order, duplicates included.
        /// </summary>
        public override IEnumerable<string> GetIcons(EmployeeDataProvider employee = null)
        {
            List<string> skins = new List<string>();
            foreach (var e in Template.Products)
            {
                skins.Add(e.ProductTemplate.Skin);
            }

            return skins;
        }
        #endregion

        /// <summary>
        /// Finish pin that UpdateSimulation shows once the completion time has passed and hides
        /// while work is still running.
        /// </summary>
        private readonly PinConfig _finishPinConfig = new PinConfig("finish_material_supplier",
           PinBaseType.Info, float.PositiveInfinity)
        { Depth = 2, IconName = "icon_finish", SpawnPinsForAssignedEmployees = true, ShowInForeignPark = false };

        #region ISimulationListener implementation

        public void AdvanceSimulation(ParkState state)
        {
            return;
        }

        public void UpdateSimulation()
        {
            // The pin is only managed while work is scheduled, the entity has a pin module and the
            // park is the player's own; otherwise it stays as it is.
            if (data.CompletionTime != null && Owner.HasModule(typeof(PinModule)) && ServiceLocator.Instance.GetService<IInstanceManager>().IsOwn)
            {
                // Zero remaining seconds counts as finished.
                if (data.CompletionTime.GetRemainingSeconds() <= 0)
                {
                    Owner.GetModule<PinModule>().ShowPin(_finishPinConfig);
                }
                else
                {
                    Owner.GetModule<PinModule>().HidePin(_finishPinConfig);
                }
            }

            // These two calls run on every update, whatever the pin conditions, so the renderer
            // state and the potion effect follow the current data.
            UpdateState();
            CheckPotionParticleEffect();
        }
        #endregion

        public override void Hide()
        {
            // Closes the help info and all pins before the base hide, then marks the entity
            // hidden; UpdateState later reads the 'hidden' renderer state to choose
            // empty_finished.
            _messageBus.Publish(new HideIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Owner, true));
            Owner.GetModule<PinModule>().HideAllPins();
            base.Hide();
            Owner.CurrentState = GameEntityState.Hidden;
            // blend to 'hidden' state
            this.SetState("hidden");
        }

        public override void Show()
        {
            base.Show();
            Owner.CurrentState = GameEntityState.Idle;
            // Moves the renderer out of 'hidden' to the state that matches the quarries left,
            // provided the entity is no longer marked hidden.
            UpdateState();
        }

        private void UpdateState()
        {
            // Nothing changes while hidden. An empty supplier coming from 'hidden' takes
            // empty_finished when the renderer has it, otherwise it becomes 'empty' and the help
            // info is closed. A supplier with quarries left goes from any of the three empty or
            // hidden states back to the default null state. Other states are left alone.
            if (!_hidden)
            {
                if (data.quarries_left <= 0 && Owner.Renderer.State == "hidden" &&
                    Owner.Renderer.HasState("empty_finished"))
                {
                    this.SetState("empty_finished");
                }
                else if (data.quarries_left <= 0 && Owner.Renderer.State != "empty_finished" &&
                    Owner.Renderer.State != "empty")
                {
                    this.SetState("empty");
                    _messageBus.Publish(new HideIngameInfoMessage(this, typeof(PlayerHelpIngameInfo), Owner, true));
                }
                else if (data.quarries_left > 0 &&
                    (Owner.Renderer.State == "empty" || Owner.Renderer.State == "empty_finished" || Owner.Renderer.State == "hidden"))
                {
                    this.SetState(null);
                }
            }
        }

        public int QuarriesLeft
        {
            get { return Data.quarries_left; }
            set
            {
                // Setting the count refreshes the renderer state at once, so reaching 0 switches
                // the visual to empty.
                Data.quarries_left = value;
                UpdateState();
            }
        }

        public List<string> PotionIds
        {
            get { return Data.PotionIds; }
            set { Data.PotionIds = value; }
        }

        private void SetState(string state)
        {
            // Assigns only when the state differs, so the repeated calls on every update do not
            // reassign the renderer state.
            if (state != Owner.Renderer.State)
            {
                Owner.Renderer.State = state;
            }
        }

        public EpochTime CompletionTime
        {
            get { return Data.CompletionTime; }
        }

        #region IVisualStateProvider

        public bool HasVisualState(string state)
        {
            // The float casts avoid integer division. With QuarryAmount 10 and 4 quarries left the
            // ratio is 0.4, so level1 and level2 are true and level3 is false; with 0 left every
            // level is false.
            if ((state == "level1") && ((float)Data.quarries_left / (float)Template.QuarryAmount) > 0)
            {
                return true;
            }
            if ((state == "level2") && ((float)Data.quarries_left / (float)Template.QuarryAmount) >= 0.3)
            {
                return true;
            }
            if ((state == "level3") && ((float)Data.quarries_left / (float)Template.QuarryAmount) >= 0.6)
            {
                return true;
            }
            return false;
        }

        #endregion
        #region IPotionHandler
        /// <summary>
        /// Fixed target name that is matched against effect.ValidTargets and passed to the potion
        /// commands; the setter stores nothing.
        /// </summary>
        public string PotionTargetType
        {
            get { return "material_supplier"; }
            set { }
        }

        public bool CanHandlePotion(IPotionEffect effect)
        {
            // Rejects in this order: types other than time skip or output, no running work, a
            // completion already in the past, a non-positive amount, a target list that omits this
            // type, and an explicit target list that excludes this template id. A null or empty
            // explicit list allows any supplier, and a completion time of exactly now still
            // passes.
            if (effect.Type != PotionEffectType.TimeSkip && effect.Type != PotionEffectType.Output)
            {
                return false;
            }

            if (Data.CompletionTime == null)
            {
                return false;
            }

            if (Data.CompletionTime - EpochTime.NOW() < 0)
            {
                return false;
            }

            if (effect.Amount <= 0)
            {
                return false;
            }

            if (effect.ValidTargets == null || !effect.ValidTargets.Contains(PotionTargetType))
            {
                return false;
            }

            if (effect.ExplicitTargets != null && effect.ExplicitTargets.Count > 0 &&
                !effect.ExplicitTargets.Contains(Template.id.Value))
            {
                return false;
            }

            // look whether there already exists a potion, which has equal group
            if (PotionIds != null)
            {
                // Rejects when any applied potion has an effect with a non-empty group equal to
                // the new effect's group, so two potions of one group cannot stack; a new effect
                // with a null group never matches.
                var pm = ServiceLocator.Instance.GetService<IProductManager>();
                foreach (var id in PotionIds)
                {
                    var potion = pm.GetTemplate(id);
                    if (potion.HasExtensionData<IPotionEffects>() && potion.GetExtensionData<IPotionEffects>().PotionEffects.Any(e => (e.Group != null && !e.Group.Equals(String.Empty) && e.Group.Equals(effect.Group))))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void HandlePotion(IUserProduct product, IPotionEffect effect)
        {
            // Other effect types are ignored; CanHandlePotion only lets these two through.
            if (effect.Type == PotionEffectType.TimeSkip)
            {
                var command = new UseMaterialSupplierTimeSkipPotionCommand(product, effect, this, PotionTargetType);
                command.Execute();
            }
            else if (effect.Type == PotionEffectType.Output)
            {
                var command = new UseMaterialSupplierOutputBoostPotionCommand(product, effect, this, PotionTargetType);
                command.Execute();
            }
        }

        public void CheckPotionParticleEffect()
        {
            // Creates the effect once an output potion is among the applied ids; it is removed
            // only when PotionIds becomes null, as the info module's Cancel does.
            if (PotionIds != null)
            {
                if (_potionParticleEffect == null && OutputPotionApplied())
                {
                    float posX;
                    float posZ;
                    // Places the effect at the barycenter of the occupied cells with z negated and
                    // a fixed offset added, and sizes it 5 by 1 by 5.
                    Owner.Spatial.OccupiedCells.CalcBarycenter(out posX, out posZ);
                    var pos = new Vector3(posX, 0f, -posZ) + new Vector3(0f, -0.5f, -0.5f);
                    Vector3 s = new Vector3(5f, 1f, 5f);
                    _potionParticleEffect = new ParticleVisualEffect(pos, s, "PotionsEffectLooping");
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, _potionParticleEffect));
                }
            }
            else if (_potionParticleEffect != null)
            {
                _potionParticleEffect.Remove();
                _potionParticleEffect = null;
            }
        }

        /// <summary>
        /// Scans the applied potion templates and returns true at the first one with an output
        /// effect; null ids give false.
        /// </summary>
        private bool OutputPotionApplied()
        {
            if (PotionIds != null)
            {
                var pm = ServiceLocator.Instance.GetService<IProductManager>();
                foreach (var potionId in PotionIds)
                {
                    var potion = pm.GetTemplate(potionId);
                    if (potion.HasExtensionData<IPotionEffects>() && potion.GetExtensionData<IPotionEffects>().PotionEffects.Any(
                        e => e.Type == PotionEffectType.Output))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}

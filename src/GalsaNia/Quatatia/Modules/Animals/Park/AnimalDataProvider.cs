/*
 * Wraps an animal's template and saved data and keeps its visible state in line with that data.
 * The constructor subscribes to employee selection and equipment messages, and the animal is
 * highlighted while a selected or newly equipped weapon shares an activity with its hunt info;
 * Dispose must be called to drop those subscriptions. Each simulation tick lowers hunger for
 * living animals in an enclosure, counts a charge down for dead animals whose loot is gone until
 * they revive, and refreshes the animation or render state. Clicking a wild, untamed animal with
 * no running job opens the wild-animal info panel.
 */
using GalsaNia.Animations;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Feed;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Equipment.Weapons;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using System;
using System.Linq;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    public class AnimalDataProvider : ParkObjectDataProvider<VOAnimalTemplate, VOAnimal>, ISimulationListener, IEntityClickedModule, IDisposable
    {
        private string                   _foodIcon;
        private IAnimalFoodManager _animalFoodManager;
        private ParticleVisualEffect _selectEffect;

        private MessageSubscriptionToken[] _subscribtionToken;

        public AnimalDataProvider(GameEntity owner, VOAnimalTemplate template, VOAnimal animal) : base(owner, template, animal, GameEntityTypeStone.ANIMALS)
        {
            _animalFoodManager = ServiceLocator.Instance.GetService<IAnimalFoodManager>();


            // The tokens are kept in a fixed array so that Dispose can unsubscribe all three
            // handlers.
            _subscribtionToken = new MessageSubscriptionToken[3];

            _subscribtionToken[0] = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected);
            _subscribtionToken[1] = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected);
            _subscribtionToken[2] = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<Items.Equipment.EquipmentEquippedMessage>(OnEquipmentEquiped);
        }


        /// <summary>
        /// Only living animals with hunt info react. The employee's first weapon equipment must
        /// share at least one activity type with the hunt for the highlight to appear.
        /// </summary>
        private void OnEmployeeSelected(EmployeeSelectedMessage msg)
        {
            if (template.HuntInfo == null || !Data.Alive) {
                return;
            }

            IEquipment weaponEquipment = msg.Employee.Employee.GetEquipment().FirstOrDefault(e => e.Template.HasExtensionData<IWeaponTemplate>());

            if ((weaponEquipment != null) && 
                weaponEquipment.Template.ActivityTypes.Any(t => template.HuntInfo.ActivityTypes.Contains(t))) {
                ShowHighlighting();
            }
        }

        private void OnEmployeeDeselected(EmployeeDeselectedMessage msg)
        {
            HideHighlighting();
        }

        /// <summary>
        /// Highlights when the equipped item is a weapon whose activities overlap the hunt's; this
        /// handler never hides the highlight.
        /// </summary>
        private void OnEquipmentEquiped(EquipmentEquippedMessage msg)
        {
            if (template.HuntInfo == null || !Data.Alive || !msg.Equipment.Template.HasExtensionData<IWeaponTemplate>()) {
                return;
            }

            if (msg.Equipment.Template.ActivityTypes.Any(t => template.HuntInfo.ActivityTypes.Contains(t))) {
                ShowHighlighting();
            }
        }

        /// <summary>
        /// Creating the effect once and returning early afterwards stops repeated messages from
        /// stacking effects, and HideHighlighting resets the field so the effect can be shown
        /// again. The effect is placed relative to the prefab's transform and handed to the effect
        /// system through an EffectMessage.
        /// </summary>
        public void ShowHighlighting()
        {
            if (_selectEffect != null) {
                return;
            }

            // Throws NullReferenceException if the renderer is not a MeshRenderModule, because the
            // as cast then yields null.
            var owner = (Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;

            var localPos = new Vector3(0, 6, 0);
            var localRot = new Vector3(0, 0, 0);
            _selectEffect = new ParticleVisualEffect(localPos, localRot, "AnimalHighlighting", owner.transform);

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Effects.Messages.EffectMessage(this,_selectEffect));
        }


        public void HideHighlighting()
        {
            if (_selectEffect == null) {
                return;
            }
            _selectEffect.Remove();
            _selectEffect = null;
        }

        public VOHuntInfo HuntInfo { get { return Template.HuntInfo; } }

        public PathNetwork.PathGroups UsablePathGroups { 
            get {
                return (PathNetwork.PathGroups)(Data.InEnclosure? 4u : 1u);
            }
        }

        public bool Alive { 
            get {
                return Data.Alive;
            }
            // Setting Alive re-applies CheckState at once, so a revived animal switches back to
            // its default animation in the same step.
            set {
                Data.Alive = value;
                CheckState();
            }
        }
        public bool WorkerOnTheWay { get; set; }

        /// <summary>
        /// A living animal plays the default activity, a dead animal with loot plays the death
        /// activity, and a dead animal with no loot switches to the empty render state.
        /// </summary>
        private void CheckState() {
            if (Data.Alive) {
                SetActivity("default");
            } else if (Data.Loot != null) {
                SetActivity("death");
            } else {
                SetRenderState("empty");
            }
        }

        private void SetActivity(string activity) {
            // Clears any render state, such as empty, before starting an animation.
            SetRenderState(null);
            if (Owner.HasModule<AnimationModule>()) {
                Owner.GetModule<AnimationModule>().SetActivity(activity);
            } else {
                GalsaNia.Core.Utils.Logger.Log("AnimationModule missing!", LogLevel.Warning);
            }
        }

        private void SetRenderState(string state) {
            if (Owner.Renderer == null) {
                throw new Exception("RendererModule missing!!!");
            }

            // Writes only when the state differs, so calling this every tick leaves an unchanged
            // renderer alone.
            if (state != Owner.Renderer.State) {
                Owner.Renderer.State = state;
            }
        }

        /// <summary>
        /// Hunger drops by HungerDecay times the park's decay and stops at 0. A dead animal without
        /// loot loses ChargeDecay times the revive decay per tick: a charge of 10 losing 6 per tick
        /// goes to 4, then clamps to 0, which resets it to 100 and revives the animal.
        /// </summary>
        public void AdvanceSimulation (ParkState state) {
            if (Alive) {
                if (Data.InEnclosure && Data.HungerValue > 0) {
                    Data.HungerValue = Math.Max(0, Data.HungerValue - Data.HungerDecay*state.AnimalHungerDecay);
                }
            } else if (Data.Loot == null) {
                Data.ChargeValue = Math.Max(0, Data.ChargeValue - state.AnimalReviveDecay*Data.ChargeDecay);
                // The clamp above makes an exact zero reachable, so this equality test fires once
                // the charge is used up.
                if (Data.ChargeValue == 0) {
                    Data.ChargeValue = 100;
                    Alive = true;
                }
            }
        }

        public void UpdateSimulation() {
            CheckState();
        }

        #region EntityClickedModule
        /// <summary>
        /// Caches the skin of the first template for the animal's food types; a miss leaves the
        /// cache null, so later calls try again.
        /// </summary>
        private string GetFoodIcon()
        {
            if (_foodIcon == null && Template.FeedInfo != null) {
                var template = _animalFoodManager.GetTemplatesForFoodTypes(Template.FeedInfo.FoodTypes).FirstOrDefault();
                if (template != null) {
                    _foodIcon = template.ProductTemplate.Skin;
                }
            }
            return _foodIcon;
        }

        /// <summary>
        /// Returns true only when the wild-animal panel was opened, which marks the click as
        /// handled; clicks in other parks are ignored.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            if (!ownPark)
            {
                return false;
            }
            if (Data.Alive
                && !Data.InEnclosure
                && !Data.Tamed
                && Data.CompletionTime == null)
            {
                var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
                var ingameInfoMsg = new ShowIngameInfoMessage(this, typeof(WildAnimalIngameInfo), Owner, true);
                messageBus.Publish(ingameInfoMsg);
                return true;
            }
            return false;
        }

        public bool AvoidContextMenuWhenHandled
        {
            get { return true; }
        }

        public Type ContextMenu
        {
            get { return null; }
        }
        #endregion

        public void Dispose()
        {
            for (int i = 0; i < _subscribtionToken.Length; ++i) {
                ServiceLocator.Instance.GetService<IMessageBus>().Unsubscribe(_subscribtionToken[i]);
            }
        }
    }
}

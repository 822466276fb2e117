/*
 * Routes an owning entity's employee effects to the handler for each effect type and keeps a list
 * of the effects currently applied. The handler table is built lazily on the first Initialize,
 * Activate or Deactivate call. That first call also loads the effects of all equipment already in
 * the inventory. All of these calls need Owner to be set and to have an EmployeeDataProvider
 * module. The handler table also needs an AgentModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler;
using GalsaNia.Quatatia.Modules.Employees.Effects.Exteinsions;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Employees.Effects
{
    public class EmployeeEffectModule : IGameEntityModule
    {        
        /// <summary>
        /// Several keys share one SkillLevelEffectHandler instance. Because Add throws on a
        /// duplicate key, this table must be filled only once.
        /// </summary>
        private Dictionary<EmployeeEffectType, IEffectHandler> _handlers = new Dictionary<EmployeeEffectType, IEffectHandler>();
        /// <summary>
        /// An effect that is activated twice appears twice here. Each deactivation removes one
        /// occurrence.
        /// </summary>
        private List<IEmployeeEffect> _activeEffects = new List<IEmployeeEffect>();

        private bool _handlersInitialized = false;

        private GameEntity _owner;
        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public EmployeeEffectModule()
        {
            
        }

        private void InitializeHandlers()
        {
            // The agent's default movement speed is captured once, when the handlers are built.
            _handlers.Add(EmployeeEffectType.MovementSpeed, new MovementSpeedEffectHandler(Owner.GetModule<AgentModule>().Controller.DefaultMovementSpeed));
            _handlers.Add(EmployeeEffectType.UnlockSlot, new UnlockSlotEffectHandler());

            SkillLevelEffectHandler skillLevelEffectHandler = new SkillLevelEffectHandler();
            _handlers.Add(EmployeeEffectType.HarvestFood, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.HarvestMaterial, skillLevelEffectHandler);            
            _handlers.Add(EmployeeEffectType.Produce, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.Construct, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.WisdomScience, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.WisdomReligion, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.FarmingStocks, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.FarmingCrops, skillLevelEffectHandler);
            _handlers.Add(EmployeeEffectType.HuntingWeapons, skillLevelEffectHandler);

            // This flag must be set before the equipment buffs load. Those loads call
            // InitializeEffect, which would otherwise rebuild the table and hit duplicate keys.
            _handlersInitialized = true;

            InitializeEquipmentsBuffs();
        }

        /// <summary>
        /// Loads the effects of each equipped item whose template carries an employee-effects
        /// extension. Empty slots and equipment without that extension are skipped.
        /// </summary>
        private void InitializeEquipmentsBuffs()
        {
            foreach (IEmployeeInventorySlot slot in Owner.GetModule<EmployeeDataProvider>().Data.Inventory.Slots)
            {
                if (slot.Equipment != null && ((IExtensionDataProvider)slot.Equipment.Template).HasExtensionData<IEmployeeEffectsTemplate>())
                {
                    foreach (IEmployeeEffect effect in ((IExtensionDataProvider)slot.Equipment.Template).GetExtensionData<IEmployeeEffectsTemplate>().Effects)
                    {
                        InitializeEffect(effect);
                    }
                }
            }
        }

        public void InitializeEffect(IEmployeeEffect effect)
        {
            if (!_handlersInitialized)
            {
                InitializeHandlers();
            }
            // Effect types without a handler are ignored and are not recorded as active.
            if (_handlers.ContainsKey(effect.Type))
            {
                _handlers[effect.Type].InitializeEffect(Owner.GetModule<EmployeeDataProvider>().Data, effect);
                // Recorded so that DeactivateEffect can later undo it.
                _activeEffects.Add(effect);
            }
        }

        public void ActivateEffect(IEmployeeEffect effect)
        {
            if (!_handlersInitialized)
            {
                InitializeHandlers();
            }
            if (_handlers.ContainsKey(effect.Type))
            {
                _handlers[effect.Type].ActivateEffect(Owner.GetModule<EmployeeDataProvider>().Data, effect);
                _activeEffects.Add(effect);
            }
        }
        public void DeactivateEffect(IEmployeeEffect effect)
        {
            if (!_handlersInitialized)
            {
                InitializeHandlers();
            }
            // Only effects that this module applied and still holds are undone. Deactivating an
            // unknown effect does nothing.
            if (_activeEffects.Contains(effect) && _handlers.ContainsKey(effect.Type))
            {
                _handlers[effect.Type].DeactivateEffect(Owner.GetModule<EmployeeDataProvider>().Data, effect);
                _activeEffects.Remove(effect);
            }
        }
    }
}

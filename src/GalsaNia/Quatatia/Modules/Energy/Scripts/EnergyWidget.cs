/*
 * Unity UI behaviour for the energy bar and for the spell toggles that switch input into an
 * energy-using mode or a love-spell mode. registerServices fetches the services; Init then picks
 * the default spell, draws the bar and subscribes to bus messages for refill, energy change,
 * invalid target, love spell use, unlocks and initialization. ToggleInputMode is the hub: it stops
 * whichever energy or love mode is running, or else starts the mode for the active spell, and
 * through Enable it syncs the animator flag, overlay, sound and particles. A refill starts a
 * particle effect and sets a flag; Update reads that flag each frame to scale a moving effect with
 * the bar's fill until the bar is nearly full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Energy.Scripts;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Potions;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Core.Game.Input;
using Alvario.Stonies.Modules.Hints;

namespace GalsaNia.Quatatia.Modules.Energy.Scripts
{
   public class EnergyWidget : ViewModelBehavior, IDropHandler
   {
      /// <summary>
      /// Static reference set to this widget's transform at the end of Init; null until some widget
      /// has run Init.
      /// </summary>
      public static Transform ENERGY_WIDGET_TRANSFORM;
      
      /// <summary>
      /// Inspector-configured entry for one spell, holding its toggle, icon, icon overlay and
      /// screen overlay.
      /// </summary>
      [Serializable]
      public class Spell
      {
         public SpellType SpellType;
         public Toggle Toggle;
         public Transform Icon;
         public Transform IconOverlay;
         public Transform ScreenOverlay;

         /// <summary>
         /// Runtime-only flag. Enable sets it, and ChangeSpell reads it to close a running mode
         /// before switching.
         /// </summary>
         [NonSerialized]
         public bool Active;
      }

      public ProgressBar EnergyBar;

      public Animation EnergyChanged;
      public Animation InvalidTargetEffect;

      public Animator EngerySpells;

      public ParticleSystem RefillEffect;

      public ParticleSystem RefillExplosionEffect;

      public GameObject MovingRefillEffectContainer;

      /// <summary>
      /// Set by PlayRefillEffects and cleared by SetMovingRefillEffect once the bar is nearly full.
      /// </summary>
      private bool IsRefill = false;
      public AudioSource AudioSource;

      public Transform SpellsGroup;
      public List<Spell> Spells;

      private IEnergyProvider _energyProvider;
      private IInputManager _inputManager;
      private IUnlockManager _unlockManager;

      private Spell _activeSpell;

      private IInstanceManager _instanceManager;

      private IEmployeeManager _employeeManager;
      private IPotionManager _potionManager;

      private ISoundManager _soundManager;
      
      /// <summary>
      /// Mirrors the animator's IsOpen bool, but reads as false whenever the animator is inactive
      /// or disabled, whatever was set.
      /// </summary>
      private bool IsOpen
      {
         get
         {
            return EngerySpells.isActiveAndEnabled ? EngerySpells.GetBool("IsOpen") : false;
         }
         set { EngerySpells.SetBool("IsOpen", value); }
      }

      protected override void registerServices()
      {
         base.registerServices();
         _energyProvider = _serviceLocator.GetService<IEnergyProvider>();
         _unlockManager = _serviceLocator.GetService<IUnlockManager>();
         _instanceManager = _serviceLocator.GetService<IInstanceManager>();
         _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
         _potionManager = _serviceLocator.GetService<IPotionManager>();
         _inputManager = _serviceLocator.GetService<IInputManager>();
         _soundManager = _serviceLocator.GetService<ISoundManager>();
         // Whenever input switches to any mode other than the energy or love spell mode, the
         // active spell's overlay, sound and particles are turned off.
         _inputManager.OnInputModeChanged += (e, a) =>
            {
               if (_inputManager.GetCurrentInputMode() as UseEnergyInputMode == null && _inputManager.GetCurrentInputMode() as LoveSpellInputMode == null)
               {
                  Enable(false);
               }
            };
      }
      protected override void Init()
      {
         base.Init();
         // On the first Init _activeSpell is still null, so ChangeSpell only selects the default
         // entry and shows its icon without toggling any mode.
         ChangeSpell(SpellType.Default);
         UpdateEnergy();
         // The spell picker stays hidden until ToggleSpells finds more than one visible toggle.
         SpellsGroup.gameObject.SetActive(false);

         IsRefill = false;

         AddSubscribtionForCleanup(_bus.Subscribe<RefillEnergyMessage>(OnRefillEnergy));
         AddSubscribtionForCleanup(_bus.Subscribe<EnergyChangedMessage>(OnEnergyChanged));
         AddSubscribtionForCleanup(_bus.Subscribe<EnergyModeInvalidTargetMessage>(OnInvalidTarget));
         AddSubscribtionForCleanup(_bus.Subscribe<LoveSpellUsedMessage>(OnLoveSpellUsed));
         AddSubscribtionForCleanup(_bus.Subscribe<UnlockedObjectMessage>(OnUnlockedObject));
         // Besides unlock messages, this is the only trigger for UpdateSpells, and it fires only
         // for the unlock manager's own initialization.
         AddSubscribtionForCleanup(_bus.Subscribe<InitializedMessage>(OnInitialized));

         ENERGY_WIDGET_TRANSFORM = transform;
      }

      /// <summary>
      /// Runs every frame to drive the moving refill effect.
      /// </summary>
      public void Update()
      {
         SetMovingRefillEffect();
      }

      /// <summary>
      /// Works as a toggle. If an energy or love mode is running, it is stopped as a user stop and
      /// activate stays false. Otherwise the mode for the active spell starts, e.g. with Love
      /// active a LoveSpellInputMode starts and IsOpen becomes true. _activeSpell must already be
      /// set, which Init ensures.
      /// </summary>
      public void ToggleInputMode()
      {
         bool activate = false;
         if (_inputManager.GetCurrentInputMode() as UseEnergyInputMode != null
            || _inputManager.GetCurrentInputMode() as LoveSpellInputMode != null)
         {
            _inputManager.StopInputMode(InputModeStop.User);
         }
         else if (_activeSpell.SpellType == SpellType.Default)
         {
            _inputManager.StartInputMode(new UseEnergyInputMode(_bus));
            activate = true;
         }
         else if (_activeSpell.SpellType == SpellType.Love)
         {
            _inputManager.StartInputMode(new LoveSpellInputMode(_bus, _instanceManager, _employeeManager));
            activate = true;
         }

         IsOpen = activate;

         Enable(activate);
      }

      /// <summary>
      /// Affects only the active spell: it marks the spell active, shows its icon overlay, plays or
      /// stops the sound on AudioSource, and plays or stops every particle system under its screen
      /// overlay.
      /// </summary>
      private void Enable(bool enable)
      {
         _activeSpell.Active = enable;
         _activeSpell.IconOverlay.gameObject.SetActive(enable);

         if (enable)
         {
            _soundManager.PlaySound("godmode_mo", AudioSource, true);
         }
         else
         {
            AudioSource.Stop();
         }

         PlayStopParticleSystems(
            _activeSpell.ScreenOverlay.gameObject.GetComponentsInChildren<ParticleSystem>(),
            enable);
      }

      private void PlayStopParticleSystems(IEnumerable<ParticleSystem> systems, bool play)
      {
         foreach (ParticleSystem system in systems)
         {
            if (play)
            {
               system.Play();
            }
            else
            {
               system.Stop();
            }
         }
      }

      /// <summary>
      /// At full energy a text popup is shown and nothing is refilled, e.g. 20 of 20 shows the
      /// popup while 19 of 20 asks the provider to refill.
      /// </summary>
      public void BuyEnergy()
      {
         if (_energyProvider.EnergyInfo.Energy == _energyProvider.EnergyInfo.MaxEnergy)
         {
            _bus.Publish(
               new ShowTextMessage(
                  this,
                  Loca.Get("energy_full_popup_content"),
                  Loca.Get("energy_full_popup_title")
                 ));
         }
         else
         {
            _energyProvider.RefillEnergy();
         }
      }

      private void OnInvalidTarget(EnergyModeInvalidTargetMessage msg)
      {
         if (InvalidTargetEffect != null)
            InvalidTargetEffect.Play();
      }

      private void OnLoveSpellUsed(LoveSpellUsedMessage msg)
      {
         // Using the love spell closes the love mode again through the toggle.
         ToggleInputMode();
      }

      private void OnEnergyChanged(EnergyChangedMessage msg)
      {
         UpdateEnergy();
      }

      private void OnRefillEnergy(RefillEnergyMessage msg)
      {
         PlayRefillEffects();
      }

      /// <summary>
      /// Opens the picker only when more than one spell toggle is visible, e.g. once the love spell
      /// is unlocked, and then toggles the mode for the current spell.
      /// </summary>
      public void ToggleSpells()
      {
         if (Spells.Count(spell => spell.Toggle.gameObject.activeSelf) > 1)
         {
            SpellsGroup.gameObject.SetActive(true);
         }

         ToggleInputMode();
      }

      /// <summary>
      /// ChangeSpell first closes a running mode of the old spell, so the following toggle starts
      /// the new spell's mode.
      /// </summary>
      public void ChangeToLove()
      {
         ChangeSpell(SpellType.Love);
         ToggleInputMode();
      }

      public void ChangeToLightning()
      {
         ChangeSpell(SpellType.Default);
         ToggleInputMode();
      }

      /// <summary>
      /// Switching spells first toggles off the current spell's mode if it is active. First throws
      /// when Spells has no entry for newSpell. After the switch, every icon is hidden except the
      /// new spell's.
      /// </summary>
      public void ChangeSpell(SpellType newSpell)
      {
         if (_activeSpell != null && _activeSpell.Active)
         {
            ToggleInputMode();
         }

         _activeSpell = Spells.First(spell => spell.SpellType == newSpell);
         Spells.ForEach(icon => icon.Icon.gameObject.SetActive(false));
         Spells.First(icon => icon.SpellType == newSpell).Icon.gameObject.SetActive(true);
      }

      /// <summary>
      /// The Default toggle is always shown; other toggles are shown only when the unlock manager
      /// reports their mapped object id as unlocked.
      /// </summary>
      private void UpdateSpells()
      {
         Spells.ForEach(spell =>
            spell.Toggle.gameObject.SetActive(spell.SpellType == SpellType.Default ||
                                              _unlockManager.IsObjectUnlocked(
                                                 ManaSpells.GetObjectId(spell.SpellType))));
      }

      /// <summary>
      /// Returns early before services are registered. Otherwise it plays the change animation and
      /// copies the maximum and then the current energy into the bar.
      /// </summary>
      private void UpdateEnergy()
      {
         if (_energyProvider == null)
         {
            return;
         }

         if (EnergyChanged != null)
            EnergyChanged.Play();

         if (EnergyBar != null)
         {
            EnergyBar.MaxAmount = _energyProvider.EnergyInfo.MaxEnergy;
            EnergyBar.CurrentAmount = _energyProvider.EnergyInfo.Energy;
         }
      }

      private void OnUnlockedObject(UnlockedObjectMessage msg)
      {
         UpdateSpells();
      }

      private void OnInitialized(InitializedMessage msg)
      {
         if (msg.InitializedObject == _unlockManager)
         {
            UpdateSpells();
         }
      }
      
      /// <summary>
      /// Only a dragged user product whose template has potion effect data is used, through the
      /// potion manager with a null second argument; every other drop is ignored.
      /// </summary>
      public void OnDrop(PointerEventData eventData)
      {
         if (DragDropManager.ItemBeingDragged != null && DragDropManager.ItemBeingDragged.DragSource is IUserProduct)
         {
            IUserProduct draggedPotion = DragDropManager.ItemBeingDragged.DragSource as IUserProduct;
            if (draggedPotion.ProductTemplate.HasExtensionData<IPotionEffects>())
            {
               _potionManager.UsePotion(draggedPotion, null);
            }
         }
      }

      public void PlayRefillEffects()
      {
         if(RefillEffect != null)
            RefillEffect.Play();
         IsRefill = true;
      }

      /// <summary>
      /// During a refill the moving effect is scaled on x to the bar's fill, e.g. fill 0.6 gives
      /// scale (0.6, 1, 1). Once fill reaches 0.95 and an explosion effect is assigned, the moving
      /// effect is hidden, the explosion plays and the flag clears. Without an explosion effect the
      /// flag stays set.
      /// </summary>
      public void SetMovingRefillEffect()
      {
         if (IsRefill && MovingRefillEffectContainer != null)
         {
            MovingRefillEffectContainer.SetActive(true);
            MovingRefillEffectContainer.transform.localScale = new Vector3(EnergyBar.Foreground.fillAmount, 1, 1);
         }
         if (IsRefill && EnergyBar.Foreground.fillAmount >= 0.95 && RefillExplosionEffect != null)
         {
            MovingRefillEffectContainer.SetActive(false);
            RefillExplosionEffect.Play();
            IsRefill = false;
         }
      }
   }
}

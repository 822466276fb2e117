/*
 * Turns pin show and hide requests from the message bus into on-screen pin objects placed over
 * game entities. State is kept per pin provider in three dictionaries that OnShowPin creates
 * together: the reusable Pin objects, the configs currently shown, and the configs waiting behind
 * a deeper pin of the same base type. ShowPin either shows a config at once or queues it. Hiding
 * only starts a pop-out tween; when that tween completes, PinTweenComplete frees the slot and
 * promotes the deepest queued config. Provider removal and park switches only mark providers,
 * which Update then tears down before it reorders the visible pins' holders each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Helper;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using Alvario.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinUIRenderManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned at the end of Start, so it is null until this component has started.
        /// </summary>
        public static PinUIRenderManager Instance { get; set; }

        public RectTransform RootCanvasRect;
        public Transform PinLayer;
        public List<StringGameObjectPair> Prefabs;
        public List<Sprite> Sprites;

        /// <summary>
        /// Providers marked for teardown. Message handlers fill it, and the next Update empties it.
        /// </summary>
        private List<IPinProvider> _toDelete;
        /// <summary>
        /// Per provider, the Pin objects it owns. ShowPin reuses a pin by base type, so it creates
        /// at most one Pin per base type for each provider.
        /// </summary>
        private Dictionary<IPinProvider, List<Pin>> _providers;
        /// <summary>
        /// Per provider, the configs shown right now. ShowPin keeps at most one per base type by
        /// hiding the shallower one first.
        /// </summary>
        private Dictionary<IPinProvider, List<PinConfig>> _visiblePins;
        private Dictionary<IPinProvider, List<PinConfig>> _queuedPins;
        /// <summary>
        /// Flat list of shown Pins that Update sorts to set draw order.
        /// </summary>
        private List<Pin> _visiblePinPins;
        private IMessageBus _messageBus;
        /// <summary>
        /// A HashSet has no defined enumeration order, so when several validators accept the same
        /// config, which one OnPinClicked picks is unspecified.
        /// </summary>
        private HashSet<IPinClickHandler> _pinValidators;

        /// <summary>
        /// The set is created in Start, so validators can only be added after this component has
        /// started.
        /// </summary>
        public void AddPinClickValidator(IPinClickHandler validator)
        {
            _pinValidators.Add(validator);
        }

        public void RemovePinClickValidator(IPinClickHandler validator)
        {
            _pinValidators.Remove(validator);
        }

        private void Start()
        {
            _providers = new Dictionary<IPinProvider, List<Pin>>();
            _visiblePins = new Dictionary<IPinProvider, List<PinConfig>>();
            _queuedPins = new Dictionary<IPinProvider, List<PinConfig>>();
            _toDelete = new List<IPinProvider>();
            _pinValidators = new HashSet<IPinClickHandler>();
            _visiblePinPins = new List<Pin>();

            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _messageBus.Subscribe<ShowPinMessage>(OnShowPin);
            _messageBus.Subscribe<HidePinMessage>(OnHidePin);
            _messageBus.Subscribe<HideAllPinsMessage>(OnHideAllPins);
            _messageBus.Subscribe<PinProviderRemovedMessage>(OnPinProviderRemoved);
            _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
            _messageBus.Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected);
            _messageBus.Subscribe<EmployeeDeselectedMessage>(OnEmployeeDeselected);

            Instance = this;
        }

        /// <summary>
        /// Every provider seen so far is marked, because the three dictionaries share their keys.
        /// The pins are then destroyed in the next Update.
        /// </summary>
        private void OnParkSwitched(ParkSwitchedMessage msg)
        {
            foreach (var pair in _visiblePins)
            {
                _toDelete.Add(pair.Key);
            }
        }

        private void Update()
        {
            if (_toDelete != null && _toDelete.Count > 0)
            {
                // Duplicate entries are harmless: once the first pass removes a provider, the
                // ContainsKey check skips the rest.
                foreach (var pinProvider in _toDelete)
                {
                    // Every pin object of a provider is destroyed with its holder, and the
                    // provider's entries are removed from all dictionaries.
                    if (!_providers.ContainsKey(pinProvider)) continue;
                    foreach (var pin in _providers[pinProvider])
                    {
                        _visiblePinPins.Remove(pin);
                        Destroy(pin.transform.parent.gameObject);
                    }
                    _providers.Remove(pinProvider);
                    _visiblePins.Remove(pinProvider);
                    _queuedPins.Remove(pinProvider);
                }

                // Clearing after the loop, not inside it, avoids changing the list while it is
                // being enumerated.
                _toDelete.Clear();
            }

            if (_visiblePinPins == null || _visiblePinPins.Count == 0) return;
            // Sort relies on Pin's own ordering. It throws if Pin defines no comparison.
            _visiblePinPins.Sort();
            for (var index = 0; index < _visiblePinPins.Count; index++)
            {
                var pin = _visiblePinPins[index];
                // Later siblings draw over earlier ones in Unity UI. With sorted pins A, B and C,
                // their holders get indices 0, 1 and 2, and C ends up on top.
                pin.transform.parent.SetSiblingIndex(index);
            }
        }

        private GameObject GetPrefabForBaseType(PinBaseType type)
        {
            // Matches the prefab key against the enum name exactly, so a base type of
            // NotificationMissingWorker needs the key "NotificationMissingWorker". When no pair
            // matches, the result is null.
            var stringGameObjectPair = Prefabs.FirstOrDefault(each => each.key == type.ToString());
            return stringGameObjectPair == null ? null : stringGameObjectPair.gameObject;
        }

        public bool IsPinVisible(PinConfig Config)
        {
            // A pin counts as the same one when base type, pin type and icon name all match for
            // that provider.
            return _visiblePins.ContainsKey(Config.PinProvider) && _visiblePins[Config.PinProvider].Exists(each => each.PinBaseType == Config.PinBaseType && each.PinType == Config.PinType && each.IconName == Config.IconName);
        }

        private void ShowPin(PinConfig Config)
        {
            // Indexes the provider's lists directly, so OnShowPin or the queue must have
            // registered the provider first. An identical visible config is ignored instead of
            // being shown twice.
            var pinTypeAlreadyVisible = _visiblePins[Config.PinProvider].Exists(each => each.PinBaseType == Config.PinBaseType && each.PinType == Config.PinType && each.IconName == Config.IconName);
            // Example: if a visible pin of the same base type has depth 2, a new config with depth
            // 5 or 2 replaces it, while one with depth 1 goes to _queuedPins.
            if (pinTypeAlreadyVisible) return;

            // show, if no other pin of the same base type is visible or the visible one has no higher depth
            if (_visiblePins[Config.PinProvider].Count(e => e.PinBaseType == Config.PinBaseType) == 0 || _visiblePins[Config.PinProvider].Where(e => e.PinBaseType == Config.PinBaseType).First().Depth <= Config.Depth)
            {
                // we hide the existing one,
                if (_visiblePins[Config.PinProvider].Any(e => e.PinBaseType == Config.PinBaseType))
                {
                    var existingPinConfig = _visiblePins[Config.PinProvider].First(e => e.PinBaseType == Config.PinBaseType);
                    HidePin(existingPinConfig);
                }

                // then show the new one!
                _visiblePins[Config.PinProvider].Add(Config);

                Pin pin;
                // The Pin object of this base type is reused when it exists, so a replacement
                // reconfigures the pin that is popping out rather than making a second one.
                var existingPin = _providers[Config.PinProvider].Exists(each => each.Config.PinBaseType == Config.PinBaseType);
                if (!existingPin)
                {
                    var prefab = GetPrefabForBaseType(Config.PinBaseType);
                    var go = GameObject.Instantiate(prefab);
                    // The instantiated root acts as the holder. The code treats the Pin's parent
                    // as this root when it places, sorts and destroys the pin.
                    go.transform.SetParent(PinLayer, false);
                    go.transform.localScale = Vector3.one;
                    pin = go.GetComponentInChildren<Pin>();
                    _providers[Config.PinProvider].Add(pin);
                }
                else
                {
                    pin = _providers[Config.PinProvider].FirstOrDefault(each => each.Config.PinBaseType == Config.PinBaseType);
                }

                pin.Config = Config;
                pin.PinType = Config.PinType;
                pin.LifeTime = Config.LifeTime;

                
                _visiblePinPins.Add(pin);

                // The holder's EntityInfoComponent follows the provider's entity on the canvas,
                // using the config's manual offsets.
                var entityInfoComponent = pin.transform.parent.gameObject.GetComponent<EntityInfoComponent>();
                entityInfoComponent.ManualOffsetX = Config.OffsetX;
                entityInfoComponent.ManualOffsetY = Config.OffsetY;
                entityInfoComponent.RootCanvasRect = RootCanvasRect;
                entityInfoComponent.Entity = Config.PinProvider.Entity;
                entityInfoComponent.ShowOnScreen = Config.ShowOnScreen;
                entityInfoComponent.DoKeepInBounds = Config.ShowOffSceen;
                entityInfoComponent.gameObject.SetActive(true);

                // The base sprite name comes from the lowercased enum name;
                // NotificationMissingWorker would give "pin_notificationmissingworker_base", so
                // that type is replaced with a fixed name.
                var baseIcon = IconUtils.GetIcon(string.Format("pin_{0}_base", Config.PinBaseType.ToString().ToLower()));
                if (Config.PinBaseType == PinBaseType.NotificationMissingWorker)
                {
                    baseIcon = IconUtils.GetIcon("pin_notification_unassigned");
                }
                if (baseIcon != null && pin.BaseImage != null)
                {
                    pin.BaseImage.sprite = baseIcon;
                }

                // A sprite in Sprites whose name equals PinType wins. IconName is looked up only
                // when no such sprite exists.
                var icon = Sprites.FirstOrDefault(each => each.name == Config.PinType);
                if (icon == null)
                {
                    icon = IconUtils.GetIcon(Config.IconName);
                }

                if (icon != null && pin.IconImage != null)
                {
                    pin.IconImage.sprite = icon;
                }

                pin.RemoveOnClick = Config.RemoveOnClick;
                pin.Clicked = OnPinClicked;

                var appearance = pin.gameObject.GetComponent<AppearingEffects>();
                // The object is kept after the pop-out so it can be shown again. PinTweenComplete
                // is called when the pop-out finishes.
                appearance.DestroyAfterwards = false;
                appearance.DisappearedDelegate = PinTweenComplete;
                
                if (!Config.LifeTime.Equals(float.PositiveInfinity))
                {
                    // Pop-in and pop-out each take half the lifetime, capped at one second. A
                    // lifetime of 1.5 gives 0.75 each, and a lifetime of 4 gives 1 each within a
                    // limit of 4.
                    appearance.PopInTime = Config.LifeTime / 2f < 1f ? Config.LifeTime / 2f : 1f;
                    appearance.PopOutTime = Config.LifeTime / 2f < 1f ? Config.LifeTime / 2f : 1f;
                    appearance.AppeareanceTimeLimit = Config.LifeTime;
                }
                else
                {
                    // An infinite lifetime leaves the pop times unchanged and passes -1 as the
                    // time limit.
                    appearance.AppeareanceTimeLimit = -1;
                }

                pin.gameObject.SetActive(true);
                appearance.PopIn();

                if (Config.PunchEffect)
                {
                    // The punch is configured on the icon image, and Bootstrap's delayed callback
                    // starts it three seconds later.
                    var punchEffect = pin.IconImage.gameObject.AddMissingComponent<PunchScale>();
                    punchEffect.Amount = new Vector3(0.3f, 0.3f, 0.3f);
                    punchEffect.Delay = 1.1f;
                    punchEffect.Duration = 0.85f;
                    Bootstrap.Instance.WaitForSeconds(() =>
                    {
                        punchEffect.StartEffect();
                    }, 3f);
                }
            }
            else
            {
                // A queued config is not shown until a pin of this provider finishes popping out
                // and ShowNextPinInQueue picks it.
                _queuedPins[Config.PinProvider].Add(Config);
            }
        }

        private void OnShowPin(ShowPinMessage msg)
        {
            // All three dictionaries get the provider together. Other methods rely on this, for
            // example RemovePinTypeEntry checks _providers and then indexes _visiblePins.
            if (!_providers.ContainsKey(msg.Config.PinProvider))
            {
                _providers[msg.Config.PinProvider] = new List<Pin>();
                _visiblePins[msg.Config.PinProvider] = new List<PinConfig>();
                _queuedPins[msg.Config.PinProvider] = new List<PinConfig>();
            }

            ShowPin(msg.Config);
        }

        private void PinTweenComplete(MonoBehaviour mb)
        {
            // Runs when a pin's pop-out completes. The holder is only deactivated so the Pin can
            // be reused.
            var pin = mb.gameObject.GetComponent<Pin>();
            pin.transform.parent.gameObject.SetActive(false);
            _visiblePinPins.Remove(pin);
            RemovePinTypeEntry(pin.Config);
            // The queue is promoted only here, after the tween, not in HidePin itself.
            ShowNextPinInQueue(pin.Config.PinProvider);
        }

        private void OnHidePin(HidePinMessage msg)
        {
            HidePin(msg.Config);
        }

        private void HidePin(PinConfig config)
        {
            // Nothing happens for a provider that never showed a pin.
            if(_providers.ContainsKey(config.PinProvider))
            {
                foreach (var each in _providers[config.PinProvider])
                {
                    // Pins are matched by PinType alone, and only active ones are popped out. A
                    // pin that is already closing is not restarted.
                    if (each.Config.PinType == config.PinType && each.gameObject.activeInHierarchy)
                    {
                        var appearance = each.GetComponent<AppearingEffects>();
                        if (!appearance.IsClosing())
                        {
                            appearance.PopOut(false);
                        }
                        
                        var punchEffect = each.IconImage.gameObject.GetComponent<PunchScale>();
                        if (punchEffect != null)
                        {
                            punchEffect.StopEffect();
                        }
                        // Removed at once so the pin leaves draw ordering before its tween ends.
                        _visiblePinPins.Remove(each);
                    }
                }

                RemovePinTypeEntry(config);
            }
        }

        private void RemovePinTypeEntry(PinConfig config)
        {
            // The guard checks only PinType, but the removal also requires the same base type.
            if (_providers.ContainsKey(config.PinProvider) && _visiblePins[config.PinProvider].Exists(each => each.PinType == config.PinType))
            {
                _visiblePins[config.PinProvider].RemoveAll(each => each.PinType == config.PinType && each.PinBaseType == config.PinBaseType);
            }
        }

        /// <summary>
        /// Returns true when the pin belongs to some registered provider, after a linear scan over
        /// all of them. It returns false otherwise.
        /// </summary>
        private bool OnPinClicked(Pin pin)
        {
            foreach (var pair in _providers)
            {
                foreach (var each in pair.Value)
                {
                    if (each == pin)
                    {
                        // A matching validator takes the click instead of the provider, and it
                        // gets the provider's entity as well.
                        var validator = _pinValidators.FirstOrDefault(e => e.HandlesPinClick(pin.Config));
                        if (validator != null)
                        {
                            validator.HandlePinClick(pin.Config, pair.Key.Entity);
                        }
                        else
                        {
                            pair.Key.PinClicked(pin.Config);
                        }
                        // The click message is published whichever handler took the click.
                        _messageBus.Publish(new PinClickedMessage(this, pin.PinType));

                        if (pin.RemoveOnClick)
                        {
                            HidePin(pin.Config);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        private void OnPinProviderRemoved(PinProviderRemovedMessage msg)
        {
            // Unknown providers are ignored. Known ones are torn down in the next Update.
            if (_providers.ContainsKey(msg.Provider))
            {
                _toDelete.Add(msg.Provider);
            }
        }

        private void OnHideAllPins(HideAllPinsMessage msg)
        {
            if (msg.Provider != null)
            {
                HideAllPins(msg.Provider);
            }
            else
            {
                // Null means every provider. HideAllPins leaves the key set unchanged, so
                // enumerating Keys here is allowed.
                foreach (var provider in _providers.Keys)
                {
                    HideAllPins(provider);
                }
            }
        }

        private void HideAllPins(IPinProvider provider)
        {
            if (_providers.ContainsKey(provider))
            {
                foreach (var each in _providers[provider])
                {
                    if (each.gameObject.activeInHierarchy)
                    {
                        var appearance = each.GetComponent<AppearingEffects>();
                        if (!appearance.IsClosing())
                        {
                            appearance.PopOut(false);
                        }
                    }
                }

                // Queued configs stay in _queuedPins, so they can still be shown once a pin's
                // pop-out completes.
                _visiblePins[provider].Clear();
                _visiblePinPins.RemoveAll(o => o.Config.PinProvider == provider);
            }
        }

        private void ShowNextPinInQueue(IPinProvider pinProvider)
        {
            if (_queuedPins.ContainsKey(pinProvider))
            {
                // OrderBy is ascending and stable, so Last picks the deepest config and, among
                // equal depths, the one queued latest. With depths 3, 7 and 7 queued in that
                // order, the second 7 is picked.
                var queued = _queuedPins[pinProvider].OrderBy(each => each.Depth);
                if (queued.Count() > 0)
                {
                    var next = queued.Last();
                    _queuedPins[pinProvider].Remove(next);
                    // ShowPin may queue it again if a deeper pin of its base type is still
                    // visible.
                    ShowPin(next);
                }
            }
        }
        
        private void OnEmployeeSelected(EmployeeSelectedMessage msg)
        {
            // Every visible pin whose base type is NotificationMissingWorker must be a
            // MissingWorkerPin, or the cast throws.
            foreach (var pin in _visiblePinPins)
            {
                if (pin.Config.PinBaseType == PinBaseType.NotificationMissingWorker)
                {
                    ((MissingWorkerPin)pin).OnEmployeeSelected(msg);
                }
            }
        }
        
        private void OnEmployeeDeselected(EmployeeDeselectedMessage msg)
        {
            foreach (var pin in _visiblePinPins)
            {
                if (pin.Config.PinBaseType == PinBaseType.NotificationMissingWorker)
                {
                    ((MissingWorkerPin)pin).OnEmployeeDeselected(msg);
                }
            }
        }
    }
}

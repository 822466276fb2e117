/*
 * Provides the potion logic behind the product system. At initialization it registers itself as a
 * product info handler, so potion templates get their effect list parsed from JSON, and it listens
 * for objects dropped on entities. Energy effects are used directly from the inventory, with a
 * confirmation popup when the refill would overshoot the maximum. Effects are applied to entities
 * through their IPotionHandler modules, reached by dropping a potion on an entity or through
 * PotionEffectInputMode. If no handler takes the potion, an employee's assigned working place is
 * tried, and failing that a not-available popup is shown.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Items.Potions.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions
{
    public class PotionManager : InitializableService, IProductTemplateExtender, IPotionManager
    {

        private IProductManager _productManager;
        private IEnergyProvider _energyProvider;

        public PotionManager(IMessageBus bus, IProductManager productManager, IEnergyProvider energyProvider) : base(bus)
        {
            _productManager = productManager;
            _energyProvider = energyProvider;
        }

        public override int PriorityNum { get { return 2; } }
        public override InitPriority Priority { get { return InitPriority.Normal;} }

        protected override void DeInitializeSelf()
        {
        }

        /// <summary>
        /// Registering as a product info handler is what routes template JSON to GetExtensionData;
        /// the drop subscription is stored for cleanup.
        /// </summary>
        protected override void InitializeSelf()
        {
            _productManager.RegisterProductInfoHandler(this);
            IsInitializedSelf = true;

            AddSubscribtionForCleanup(_bus.Subscribe<ObjectDroppedMessage>(OnObjectDropped));
        }

        /// <summary>
        /// Only potion templates get extension data, and a potion without a potion_effects key
        /// throws. Each array element is reserialized to compact JSON and deserialized on its own
        /// as a VOPotionEffect. Non-potion templates return null.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if (template.Categories.Contains(ProductCategory.Potion))
            {
                if (data["potion_effects"] != null)
                {
                    List<IPotionEffect> effectss = new List<IPotionEffect>();

                    foreach (var roll in data["potion_effects"])
                    {
                        var effect = (IPotionEffect)RemoteServices.Converter.DeserializeObject<VOPotionEffect>(roll.ToString(Formatting.None));
                        effectss.Add(effect);
                    }

                    return new VOPotionEffects()
                    {
                        PotionEffects = effectss
                    };
                }
                else
                {
                    throw new Exception("potion_effects missing on product " + (string)template.Id);
                }
            }

            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }

        /// <summary>
        /// Only Energy effects are handled here, so a potion with none of them does nothing.
        /// Amounts are truncated one by one as they are summed, so 2.5 and 3.5 add up to 5.
        /// </summary>
        public void UsePotion(IUserProduct product, MoveSpriteVisualEffect effect = null)
        {
            if (product.ProductTemplate.Categories.Contains(ProductCategory.Potion))
            {
                var energyPotionEffects = ((IExtensionDataProvider)product.ProductTemplate).GetExtensionData<IPotionEffects>().PotionEffects.Where(pe => pe.Type == PotionEffectType.Energy);

                if (energyPotionEffects.Any())
                {

                    var energyAmount = 0;
                    foreach (var effec in energyPotionEffects)
                    {
                        energyAmount += (int)effec.Amount;
                    }

                    // Example: energy 90, max 100 and a sum of 20 give 110, so the player is asked
                    // first. A sum landing exactly on the maximum refills without asking, and
                    // choosing no just closes the popup.
                    if (_energyProvider.EnergyInfo.Energy + energyAmount > _energyProvider.EnergyInfo.MaxEnergy)
                    {
                        var config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
							new NotificationButton(Loca.Get ("alert_button_yes"), _ => {
								RefillEnegry(product, effect);
							}),
							new NotificationButton(Loca.Get ("alert_button_no"))
						}, new StandardNotificationData()
                            {
                                Title = Loca.Get("mana_potion_use_energy_titel"),
                                Content = Loca.Get("mana_potion_use_energy_content",
                                    "mana_energy", energyAmount.ToString(),
                                    "current_energy", _energyProvider.EnergyInfo.Energy.ToString(),
                                    "max_energey", _energyProvider.EnergyInfo.MaxEnergy.ToString())
                            });
                        _bus.Publish(new ShowPopupMessage(this, config));
                    }
                    else
                    {
                        RefillEnegry(product, effect);
                    }
                }
            }

        }

        private void RefillEnegry(IUserProduct product, MoveSpriteVisualEffect effect)
        {
            var command = new UseEnergyPotion(product, 1, _energyProvider, new EffectMessage(this, effect));
            command.Execute();
        }

        /// <summary>
        /// Scans every entity of the current instance once per effect and appends those with a
        /// handler that accepts it, so an entity accepting two effects is listed twice. The list is
        /// empty when no entity qualifies.
        /// </summary>
        public List<GameEntity> GetValidPotionTargets(IPotionEffects effects)
        {
            List<GameEntity> entities = new List<GameEntity>();

            foreach (var potionEffect in effects.PotionEffects)
            {
                var potionentities = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetEntities()
                .Where(each => each.HasModule<IPotionHandler>()
                    && each.GetModules<IPotionHandler>().Any(handlers => handlers.CanHandlePotion(potionEffect)
                ));

                entities.AddRange(potionentities);
            }

            return entities;
        }

        /// <summary>
        /// Drops of anything other than a product carrying potion effects are ignored.
        /// </summary>
        private void OnObjectDropped(ObjectDroppedMessage msg)
        {
            var product = msg.DropObject as IUserProduct;
            if (product == null || !product.ProductTemplate.HasExtensionData<IPotionEffects>())
            {
                return;
            }

            CheckAndApplyPotionHandlers(product.ProductTemplate.GetExtensionData<IPotionEffects>(), msg.Entity, product);
        }

        /// <summary>
        /// Every handler on the entity that accepts an effect handles it, so one potion can trigger
        /// several handlers, once per accepting effect. Null effects or a null list return at once
        /// without a popup.
        /// </summary>
        public void CheckAndApplyPotionHandlers(IPotionEffects potionEffects, GameEntity entity, IUserProduct product)
        {
            if (potionEffects == null || potionEffects.PotionEffects == null)
            {
                return;
            }

            bool handled = false;

            foreach (var potionEffect in potionEffects.PotionEffects)
            {
                // An entity without handlers leaves the loop at once, with handled still false.
                if (!entity.HasModule<IPotionHandler>())
                {
                    break;
                }

                var potionHandlers = entity.GetModules<IPotionHandler>();

                foreach (var potionHandler in potionHandlers)
                {
                    if (potionHandler.CanHandlePotion(potionEffect))
                    {
                        potionHandler.HandlePotion(product, potionEffect);
                        handled = true;
                    }
                }
            }

            // When nothing handled the potion and the entity is an employee with an assignment,
            // the whole check repeats on the assignment's owner. handled is then set regardless of
            // that call's outcome, so the popup here is skipped; the nested call shows its own
            // popup if the owner cannot take the potion either.
            if (!handled)
            {
                if (entity.HasModule<EmployeeDataProvider>() && entity.GetModule<EmployeeDataProvider>().CurrentAssignment != null)
                {
                    CheckAndApplyPotionHandlers(potionEffects, entity.GetModule<EmployeeDataProvider>().CurrentAssignment.Owner, product);
                    handled = true;
                }

                if (!handled)
                {
                    var config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[] {
						new NotificationButton(Loca.Get("alert_button_ok"))
					}, new StandardNotificationData()
                        {
                            Title = Loca.Get("popup_potion_effect_not_available_title"),
                            Content = Loca.Get("popup_potion_effect_not_available_desc"),
                            Icon = "error"
                        });
                    _bus.Publish(new ShowPopupMessage(this, config));
                    return;
                }
            }
        }
    }
}

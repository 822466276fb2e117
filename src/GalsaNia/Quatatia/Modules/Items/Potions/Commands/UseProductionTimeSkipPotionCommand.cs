/*
 * Applies a time-skip potion to a production slot. Nothing past the base call happens unless the
 * effect type is TimeSkip and the slot has a completion time with seconds still remaining. In that
 * case the completion time is tweened to an earlier value, by a flat Amount or by a percentage of
 * the remaining seconds. If production is still unfinished afterwards and the production info is
 * not visible on the owner, a message asks to show it. Only on this path is the potion id recorded
 * on the slot, one unit removed and the particle effect played.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class UseProductionTimeSkipPotionCommand : AbstractUsePotionCommand
    {

        private ProductionSlotModule _slotModule;
        private IPotionEffect _effect;

        public UseProductionTimeSkipPotionCommand(IUserProduct product, IPotionEffect effect, ProductionSlotModule slotModule, string targetType)
            : base(product, effect, slotModule.Slot.BuildingInstanceId, targetType)
        {
            _effect = effect;
            _slotModule = slotModule;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            if (_effect.Type == PotionEffectType.TimeSkip)
            {
                if (_slotModule.CompletionTime != null && _slotModule.CompletionTime.GetRemainingSeconds() > 0)
                {
                    if (_effect.Mode == PotionMode.Absolute)
                    {
                        // Amount is truncated to a whole number and subtracted from the completion
                        // time's long value.
                        _slotModule.CompletionTime.TweenTo(new EpochTime(_slotModule.CompletionTime.ToLong() - (long)_effect.Amount, false));

                        if (_slotModule.CompletionTime.GetRemainingSeconds() > 0 && !IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ProductionIngameInfo), _slotModule.Owner))
                        {
                            _messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(ProductionIngameInfo), _slotModule.Owner, true));
                        }
                    }
                    else if (_effect.Mode == PotionMode.Relative)
                    {
                        // Example: 600 seconds remaining and Amount 25 give a skip of 150, which
                        // is truncated to long before it is subtracted.
                        var timeSkipAmount = _slotModule.CompletionTime.GetRemainingSeconds() * _effect.Amount / 100.0f;
                        _slotModule.CompletionTime.TweenTo(new EpochTime(_slotModule.CompletionTime.ToLong() - (long)timeSkipAmount, false));

                        if (_slotModule.CompletionTime.GetRemainingSeconds() > 0 && !IngameInfoManager.Instance.IsIngameInfoVisible(typeof(ProductionIngameInfo), _slotModule.Owner))
                        {
                            _messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(ProductionIngameInfo), _slotModule.Owner, true));
                        }
                    }

                    // PotionIds may be null on a fresh slot, so the list is created before the
                    // first add.
                    if (_slotModule.Slot.PotionIds == null)
                    {
                        _slotModule.Slot.PotionIds = new List<string>();
                    }

                    _slotModule.Slot.PotionIds.Add(_product.ProductId);
                    _productManager.RemoveProduct(_product.ProductTemplate, 1);

                    PlayPotionParticleEffect(_slotModule.Owner);
                }
            }

        }

    }
}

/*
 * Applies a production output potion to one production slot. After the base command runs, it
 * raises the slot's Quantity by either a flat amount or a percentage of the current quantity. It
 * then appends the potion's product id to the slot's PotionIds, removes one unit of the product
 * through the product manager and plays the potion particle effect on the slot's owner.
 */
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class UseProductionOutputBoostPotionCommand : AbstractUsePotionCommand
    {

        private ProductionSlotModule _slotModule;
        private IPotionEffect _effect;

        public UseProductionOutputBoostPotionCommand(IUserProduct product, IPotionEffect effect, ProductionSlotModule slotModule, string targetType)
            : base(product, effect, slotModule.Slot.BuildingInstanceId, targetType)
        {
            _effect = effect;
            _slotModule = slotModule;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            if (_effect.Mode == PotionMode.Absolute)
            {
                _slotModule.Slot.Quantity += (int)_effect.Amount;
            }
            else if (_effect.Mode == PotionMode.Relative)
            {
                // Relative mode rounds up: Quantity 7 with Amount 10 gives 0.7, which becomes 1,
                // so the slot ends at 8.
                int relAmount = Mathf.CeilToInt((_slotModule.Slot.Quantity * _effect.Amount) / 100.0f);
                _slotModule.Slot.Quantity += relAmount;
            }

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

/*
 * Consumes energy potions and credits their energy, either at once or when a visual effect
 * finishes. Without an effect message, OnCommandAdded credits the energy as soon as the command is
 * added. With one, ExecuteCommand sets UpdateCurrentEnergy as the effect's done callback and
 * publishes the effect, so the energy arrives when the animation ends. In both cases
 * ExecuteCommand removes the potions from the inventory.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Energy;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class UseEnergyPotion : AbstractUseEnergyPotionCommand
    {
        private IEnergyProvider _energyProvider;

        private EffectMessage _effectMessage;

        public UseEnergyPotion(IUserProduct product, int amount, IEnergyProvider energyProvider, EffectMessage effectMessage = null) : base(product, amount)
        {
            _energyProvider = energyProvider;
            _effectMessage = effectMessage;
        }

        protected override void ExecuteCommand()
        {
            // All _amount potions are removed here, whichever path grants the energy.
            _productManager.RemoveProduct(_product.ProductTemplate, _amount);

            // Callback might have been set, if jump effect not yet played
            if (_effectMessage != null && _effectMessage.Effect != null)
            {
                foreach (VOPotionEffect effect in ((IExtensionDataProvider)_product.ProductTemplate).GetExtensionData<VOPotionEffects>().PotionEffects)
                {
                    if (effect.Type == PotionEffectType.Energy)
                    {
                        // The same callback is set once per energy effect found;
                        // UpdateCurrentEnergy itself sums every energy effect.
                        _effectMessage.Effect.SetOnDoneCallback(UpdateCurrentEnergy);
                    }
                }
                _messageBus.Publish(_effectMessage);
            }
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            // Only update RIGHT after adding the command, when jump effect is not yet played
            if (_effectMessage == null || _effectMessage.Effect == null)
            {
                    foreach (VOPotionEffect effect in ((IExtensionDataProvider)_product.ProductTemplate).GetExtensionData<VOPotionEffects>().PotionEffects)
                {
                    if (effect.Type == PotionEffectType.Energy)
                    {
                        // UpdateCurrentEnergy already adds up every energy effect, so it is
                        // called only once here.
                        UpdateCurrentEnergy();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the amounts of all energy effects on the template, multiplies by the potions used,
        /// and caps the result so energy does not pass the maximum. Example: effects of 10 and 5
        /// with 2 potions give 30; at 80 of 100 energy this is cut to 20 and energy becomes 100.
        /// </summary>
        private void UpdateCurrentEnergy()
        {
            float amount = 0;
            foreach (VOPotionEffect effect in ((IExtensionDataProvider)_product.ProductTemplate).GetExtensionData<VOPotionEffects>().PotionEffects.Where(each => each.Type == PotionEffectType.Energy))
            {
                amount += effect.Amount;
            }
            amount = amount * _amount;

            if (_energyProvider.EnergyInfo.Energy + amount > _energyProvider.EnergyInfo.MaxEnergy)
            {
                amount = _energyProvider.EnergyInfo.MaxEnergy - _energyProvider.EnergyInfo.Energy;
            }

            _energyProvider.EnergyInfo.Energy += amount;
            _messageBus.Publish(new Energy.EnergyChangedMessage(this, _energyProvider.EnergyInfo));

            // The floating text shows the capped amount truncated to an integer, e.g. "+ 20",
            // starting at the energy widget's position.
            Assets.Quatatia.Modules.Effects.MoveTextVisualEffect moveText = new Assets.Quatatia.Modules.Effects.MoveTextVisualEffect("+ " + (int)amount, Energy.Scripts.EnergyWidget.ENERGY_WIDGET_TRANSFORM.position);
            _messageBus.Publish(new EffectMessage(this, moveText));
        }
    }
}

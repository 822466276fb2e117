/*
 * Applies an output-boost potion to a material supplier. The potion's product id is appended to
 * the supplier's PotionIds, one potion is removed from the inventory, and the particle effect
 * plays over the supplier's entity. The instance id sent with the command is the supplier's Id.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.MaterialSupplier;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class UseMaterialSupplierOutputBoostPotionCommand : AbstractUsePotionCommand
    {
        private MaterialSupplierDataProvider _dataProvider;
        private IPotionEffect _effect;

        public UseMaterialSupplierOutputBoostPotionCommand(IUserProduct product, IPotionEffect effect, MaterialSupplierDataProvider dataProvider, string targetType)
            : base(product, effect, dataProvider.Id, targetType)
        {
            _effect = effect;
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // PotionIds is created on first use; every use appends, so the same product id can
            // appear more than once.
            if (_dataProvider.PotionIds == null)
            {
                _dataProvider.PotionIds = new System.Collections.Generic.List<string>();
            }
            _dataProvider.PotionIds.Add(_product.ProductId);

            _productManager.RemoveProduct(_product.ProductTemplate, 1);
            PlayPotionParticleEffect(_dataProvider.Owner);
        }

    }
}

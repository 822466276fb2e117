/*
 * Applies a time-skip potion to a material supplier that is still working, moving its completion
 * time earlier by a fixed amount or by a percentage of what remains. The potion is recorded in
 * PotionIds, consumed and its effect played only in that case. If the effect is not a time skip or
 * nothing is pending, the command changes nothing.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.MaterialSupplier;

namespace GalsaNia.Quatatia.Modules.Items.Potions.Commands
{
    public class UseMaterialSupplierTimeSkipPotionCommand : AbstractUsePotionCommand
    {
        private MaterialSupplierDataProvider _dataProvider;
        private IPotionEffect _effect;

        public UseMaterialSupplierTimeSkipPotionCommand(IUserProduct product, IPotionEffect effect, MaterialSupplierDataProvider dataProvider, string targetType)
            : base(product, effect, dataProvider.Id, targetType)
        {
            _effect = effect;
            _dataProvider = dataProvider;
        }

        protected override void ExecuteCommand()
        {
			base.ExecuteCommand();

			if (_effect.Type == PotionEffectType.TimeSkip)
			{
				// Requires a completion time with seconds remaining; a finished or idle supplier
				// keeps its potion.
				if (_dataProvider.CompletionTime != null && _dataProvider.CompletionTime.GetRemainingSeconds() > 0)
				{
					if (_effect.Mode == PotionMode.Absolute)
					{
                        // Absolute mode subtracts the amount, truncated by the long cast, directly
                        // from the ToLong value and passes the new time to TweenTo.
                        _dataProvider.CompletionTime.TweenTo(new EpochTime(_dataProvider.CompletionTime.ToLong() - (long)_effect.Amount));
                        // The accelerate info is published only if time still remains after the
                        // skip and it is not already visible for this entity.
                        if (_dataProvider.CompletionTime.GetRemainingSeconds() > 0 && !IngameInfoManager.Instance.IsIngameInfoVisible(typeof(AccelerateIngameInfo), _dataProvider.Owner))
						{
                            _messageBus.Publish(new Quatatia.Modules.Info.ShowIngameInfoMessage(this, typeof(AccelerateIngameInfo), _dataProvider.Owner));
						}
					}
					else if (_effect.Mode == PotionMode.Relative)
					{
                        // Relative mode skips a share of the remaining seconds: 600 s left with
                        // amount 25 gives 150 s; fractions are dropped by the long cast below.
                        float changeInSec = _dataProvider.CompletionTime.GetRemainingSeconds() * _effect.Amount / 100;
                        _dataProvider.CompletionTime.TweenTo(new EpochTime(_dataProvider.CompletionTime.ToLong() - (long)changeInSec));

                        if (_dataProvider.CompletionTime.GetRemainingSeconds() > 0 && !IngameInfoManager.Instance.IsIngameInfoVisible(typeof(AccelerateIngameInfo), _dataProvider.Owner))
						{
                            _messageBus.Publish(new Quatatia.Modules.Info.ShowIngameInfoMessage(this, typeof(AccelerateIngameInfo), _dataProvider.Owner));
						}
					}

					// Recording and consumption happen only inside the pending-time branch, after
					// a skip was applied.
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
    }
}

/*
 * A premium payment request for one prime day offer that also awards the rewards tier matching the
 * user's evo level. ExecuteCommand runs the base payment step and then picks the tier.
 * OnCommandAdded shows and grants that tier's rewards. AddTransferData adds the offer's template
 * id to the base payment fields. The tier is chosen when the command runs, so a level change after
 * that does not change what is granted.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace Quatatia.Alvario.PrimeDay
{
    public class BuyPrimeDayOfferCommand : BasePaymentRequest<BuyPrimeDayOfferCommand>
    {
        private readonly VOPrimeDayOfferTemplate _template;
        /// <summary>
        /// Stays null until ExecuteCommand runs, and also stays null when no tier covers the user's
        /// level.
        /// </summary>
        private VOPrimeDayEvoRewards _evoLevelRewards;

        public BuyPrimeDayOfferCommand(IBasePrice price, VOPrimeDayOfferTemplate template, uint amount = 1) 
            : base(price, amount) {
            _template = template;
        }
        
        public BuyPrimeDayOfferCommand(IEnumerable<IBasePrice> prices, VOPrimeDayOfferTemplate template, uint amount = 1) 
            : base(prices, amount) {
            _template = template;
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            var currentLevel = ServiceLocator.Instance.GetService<IUserManager>().User.EvoLevel;

            // The ranges are inclusive and the first match in list order wins. With tiers 1–10 and
            // 10–20, level 10 takes the first tier and level 11 the second.
            _evoLevelRewards = _template.EvolevelRewards.FirstOrDefault(r =>
                                                                            currentLevel >= r.MinEvolevel &&
                                                                            currentLevel <= r.MaxEvolevel);
        }

        protected override void OnCommandAdded() {
            // Without a chosen tier the purchase still goes through the payment base, but no
            // rewards are shown or granted.
            if (_evoLevelRewards == null) return;
            
            // The rewards are shown first and then granted, both from the same list.
            ServiceLocator.Instance.GetService<IRewardManager>().ShowRewards(_evoLevelRewards.Rewards);
            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewards(_evoLevelRewards.Rewards);
        }

        public override string CommandName => "buyPrimedayItem";

        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
            data.Add("template_id", _template.Id);
        }
    }
}

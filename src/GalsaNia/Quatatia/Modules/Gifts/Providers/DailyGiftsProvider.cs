using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Gifts;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.Gifts.Providers
{
    /// <summary>
    /// Holds the daily gift list from the backend. It checks which of a set of gift ids it owns and
    /// grants the rewards for those ids.
    /// </summary>
    public class DailyGiftsProvider : IGiftsProvider
    {
        List<VOGift> _gifts;

        IRewardManager _rewards;

        public DailyGiftsProvider(List<VOGift> gifts, IRewardManager rewards)
        {
            _gifts = gifts;  
            _rewards = rewards;
        }

        public IEnumerable<IGift> GetGifts()
        {
            return _gifts.Cast<IGift>();
        }

        public bool HasGifts(IEnumerable<string> gifts)
        {
            // True if any stored gift's id appears in the given ids.
            return _gifts.Any((VOGift gift) => { return gifts.Contains(gift.Id); });
        }

        public IEnumerable<IGift> GrantGifts(IEnumerable<string> gifts)
        {
            List<IGift> granted = new List<IGift>();
            // Ids with no stored gift are skipped. A repeated id is granted again, so ["a","a"]
            // grants a's rewards twice and lists it twice.
            foreach (string giftId in gifts)
            {
                var gift = _gifts.Find((VOGift g) => { return g.Id == giftId; });
                if (gift != null)
                {
                    _rewards.GrantRewards(gift.Rewards.ToList());
                    granted.Add(gift);
                }
            }

            return granted;
        }
    }
}

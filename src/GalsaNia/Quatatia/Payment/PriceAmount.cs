/*
 * Wraps a price and multiplies its amount by a count. Type and icon come from the wrapped price.
 * For example, a price of 5 with count 3 reports 15. Setting Amount has no effect.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    public class PriceAmount : IBasePrice
    {
		private IBasePrice _price;
        private uint _count;

		public PriceAmount(IBasePrice price, uint count)
		{
			_price = price;
            _count = count;
		}

        public IBasePrice Price { get { return _price; } }
        public uint Amount { get { return _price.Amount * _count; } set {} }
		public PriceType Type { get { return _price.Type; } }
		public Sprite GetIcon() { return _price.GetIcon(); }
    }   
}

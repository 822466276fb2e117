using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// A store product that the payment module offers, with the in-game value it buys.
    /// </summary>
    public class PaymentItem
    {
        public string PackageId { get; set; }

        public ProductType Type { get; set; }

        /// <summary>
        /// Amount of premium currency the package gives.
        /// </summary>
        public int Value { get; set; }

        public int IngameCurrency { get; set; }

        public bool IsBonusOffer { get; set; }

        public int BonusValue { get; set; }

        public List<string> BonusItems { get; set; }

        public string Tier { get; set; }
    }
}

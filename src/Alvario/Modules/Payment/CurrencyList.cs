/*
 * Maps ISO 4217 codes to display symbols through one fixed table; GetSymbol is the only way in.
 */
using System.Collections.Generic;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Currency symbols for ISO 4217 codes, for showing store prices; an unknown code is shown as
    /// it is.
    /// </summary>
    public static class CurrencyList
    {
        /// <summary>
        /// Several codes share a symbol (JPY and CNY; SEK, NOK and DKK), so a symbol does not
        /// identify its currency.
        /// </summary>
        private static readonly Dictionary<string, string> _symbols = new Dictionary<string, string>
        {
            { "EUR", "€" },
            { "USD", "$" },
            { "GBP", "£" },
            { "JPY", "¥" },
            { "CNY", "¥" },
            { "KRW", "₩" },
            { "INR", "₹" },
            { "RUB", "₽" },
            { "TRY", "₺" },
            { "PLN", "zł" },
            { "CHF", "CHF" },
            { "SEK", "kr" },
            { "NOK", "kr" },
            { "DKK", "kr" },
            { "CAD", "CA$" },
            { "AUD", "A$" },
            { "BRL", "R$" },
            { "MXN", "MX$" }
        };

        public static string GetSymbol(string isoCurrencyCode)
        {
            if (string.IsNullOrEmpty(isoCurrencyCode))
            {
                return string.Empty;
            }

            string symbol;
            // The lookup ignores case through ToUpperInvariant, which does not depend on culture:
            // a Turkish-culture ToUpper would give "try" a dotted İ. "usd" gives "$", while an
            // unknown "xyz" comes back as "xyz".
            return _symbols.TryGetValue(isoCurrencyCode.ToUpperInvariant(), out symbol) ? symbol : isoCurrencyCode;
        }
    }
}

using System.Collections.Generic;

using UnityEngine;

using GalsaNia.Quatatia.Modules.Gifts.Providers;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    /// <summary>
    /// Sends gift actions to a provider chosen by type.
    /// </summary>
    public interface IGiftsManager
    {
        /// <summary>
        /// One provider per type string.
        /// </summary>
        void AddProvider( string type, IGiftsProvider provider );
        IGiftsProvider GetProvider( string type );
        /// <summary>
        /// Grant gifts and remove from list if succeeded.
        /// </summary>
        /// <param name="gifts">Gifts.</param>
        void GrantGifts( IEnumerable<string> gifts );
        IEnumerable<IGift> GetGifts( string type );
    }
}

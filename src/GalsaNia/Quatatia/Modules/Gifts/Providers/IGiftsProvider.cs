/*
 * Lists its gifts, checks whether given gift ids are present, and grants them, returning gifts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Gifts.Providers
{
    public interface IGiftsProvider
    {
        IEnumerable<IGift> GetGifts();
        bool HasGifts( IEnumerable<string> gifts );
        IEnumerable<IGift> GrantGifts( IEnumerable<string> gifts );
    }
}

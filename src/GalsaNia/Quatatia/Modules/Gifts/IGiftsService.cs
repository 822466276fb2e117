/*
 * Exposes the JSON call whose result maps string keys to gift lists, and a method to request it.
 */
using System.Collections.Generic;

using UnityEngine;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Gifts
{
    public interface IGiftsService
    {
        UpJsonCall<Dictionary<string,List<VOGift>>> GiftsProviders{ get; }

        void GetGiftsProviders();
    }
}

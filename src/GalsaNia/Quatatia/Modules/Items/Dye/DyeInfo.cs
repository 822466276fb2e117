using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Dye
{
    /// <summary>
    /// One entry of the dye palette set up on the actor factory: the tint used for a dye colour.
    /// </summary>
    [Serializable]
    public class DyeInfo
    {
        public DyeColor DyeColor;
        public Color Color;
    }
}

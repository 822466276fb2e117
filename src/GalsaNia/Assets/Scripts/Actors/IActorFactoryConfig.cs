/*
 * Read-only color palettes for generating actors' hair, skin, clothes, shoes and accessories, plus
 * the available dye entries.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Dye;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    public interface IActorFactoryConfig
    {
        IList<Color> HairColors { get; }
        IList<Color> SkinColors { get; }
        IList<Color> ClothColors { get; }
        IList<Color> ShoeColors { get; }
        IList<Color> AccessoryColors { get; }
        IList<DyeInfo> DyeColors { get; }
    }
}

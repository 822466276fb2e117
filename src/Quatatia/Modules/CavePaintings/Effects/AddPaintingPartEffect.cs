/*
 * Sprite-move effect between two positions, tagged AddPaintingPartEffect and set to show
 * immediately.
 */
using GalsaNia.Quatatia.Modules.Effects;
using UnityEngine;

namespace Quatatia.Modules.CavePaintings.Effects
{
    public class AddPaintingPartEffect : MoveSpriteVisualEffect
    {
        public AddPaintingPartEffect(Sprite sprite, Vector3 from, Vector3 to)
            : base(sprite, from, to, "AddPaintingPartEffect")
        {

			ShowImmediately = true;

        }
    }
}

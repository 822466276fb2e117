using UnityEngine;

namespace Alvario.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Scales the saturation: 0 gives the grey of the same luminance, 1 keeps the colour.
        /// Alpha stays unchanged.
        /// </summary>
        public static Color ChangeSaturation(this Color color, float saturation)
        {
            float grey = 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
            return new Color(
                grey + (color.r - grey) * saturation,
                grey + (color.g - grey) * saturation,
                grey + (color.b - grey) * saturation,
                color.a);
        }
    }
}

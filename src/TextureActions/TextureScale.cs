/*
 * Resamples a texture into a new texture of the target size, with the same format and no mipmaps,
 * either bilinearly or by nearest pixel; the source is left unchanged.
 */
using UnityEngine;

namespace TextureActions
{
    public static class TextureScale
    {
        public static Texture2D ScaleBilinear(Texture2D source, int targetWidth, int targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
            result.filterMode = FilterMode.Bilinear;

            for (int y = 0; y < result.height; y++)
            {
                for (int x = 0; x < result.width; x++)
                {
                    // Samples at x / width, so for a width of 4 the coordinates are 0, 0.25, 0.5
                    // and 0.75 and never reach 1.
                    Color newColor = source.GetPixelBilinear((float) x / (float) result.width, (float) y / (float) result.height);
                    result.SetPixel(x, y, newColor);
                }
            }
            result.Apply();
            return result;
        }

        public static Texture2D ScalePoint(Texture2D source, int targetWidth, int targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
            result.filterMode = FilterMode.Point;
            
            float oldScaleFactorY = source.height / (float) targetHeight;
            float oldScaleFactorX = source.width / (float) targetWidth;

            for (int y = 0; y < result.height; y++)
            {
                for (int x = 0; x < result.width; x++)
                {
                    // Truncation picks the source pixel: scaling a source width of 100 to a target
                    // of 40 gives a factor of 2.5, so x = 3 reads source pixel 7.
                    var sourceX = (int)(x * oldScaleFactorX);
                    var sourceY = (int)(y * oldScaleFactorY);
                    Color newColor = source.GetPixel(sourceX, sourceY);
                    result.SetPixel(x, y, newColor);
                }
            }

            result.Apply();
            return result;
        }
    }

}

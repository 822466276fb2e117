/*
 * Stamps an overlay texture onto a background at an integer offset, optionally blending
 * translucent overlay pixels with the pixels beneath them, and returns the same background
 * instance after changing it. The overlay is edited temporarily and then restored from a backup,
 * so both textures must be readable.
 */
using UnityEngine;

namespace TextureActions
{
    public static class TextureCombine
    {
        public static Texture2D Combine(Texture2D textureBackground, Texture2D textureOverlay, Vector2 textureOverlayOffset,
                                 bool mergeAlphaPixel, bool applyChanges = true)
        {
            var backupOverlayPixels = textureOverlay.GetPixels();

            for (int y = 0; y < textureOverlay.height; y++)
            {
                for (int x = 0; x < textureOverlay.width; x++)
                {
                    var overlayAlpha = textureOverlay.GetPixel(x, y).a;

                    // Fully opaque pixels are copied as they are; only pixels with alpha below 1
                    // are blended.
                    if (overlayAlpha < 1f)
                    {
                        var overlayColor = textureOverlay.GetPixel(x, y);
                        var backgroundColor = textureBackground.GetPixel(((int)textureOverlayOffset.x) + x, ((int)textureOverlayOffset.y) + y);

                        // Alpha 0.25 gives 25% overlay and 75% background, and the alpha channel
                        // is blended the same way.
                        var mixColor = Color.Lerp(overlayColor, backgroundColor, 1f - overlayColor.a);

                        textureOverlay.SetPixel(x, y, mergeAlphaPixel ? mixColor : overlayColor);
                    }
                }
            }

            textureBackground.SetPixels((int)textureOverlayOffset.x, (int)textureOverlayOffset.y, textureOverlay.width, textureOverlay.height,
                                       textureOverlay.GetPixels());

            // Because the pixels of the overlay were overwritten, we have to set them back
            textureOverlay.SetPixels(backupOverlayPixels);

            // When applyChanges is false, the background changes only in CPU memory until the
            // caller calls Apply.
            if (applyChanges)
            {
                textureBackground.Apply();
            }

            textureOverlay.Apply();

            return textureBackground;
        }
    }
}

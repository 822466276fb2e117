/*
 * Keeps a fog texture in step with the park's extensions. Each time the park is extended, a
 * complete park is handled or the park is switched, the texture is redrawn. The redraw first fills
 * white over the whole path network size. It then paints black over the area of each extension the
 * user owns. Finally it calls Apply so the changes reach the GPU. Subscriptions are made in Awake,
 * so redraws start only once the component has awoken.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Extension.Scripts
{
    public class FogTextureUpdater : MonoBehaviour
    {
        public Texture2D Texture;

        void Awake()
        {
            var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            messageBus.Subscribe<ParkExtendedMessage>(_ => 
            {
                RefreshTexture();
            });

            messageBus.Subscribe<CompleteParkHandledMessage>(_ => 
            {
                RefreshTexture();
            });

            messageBus.Subscribe<ParkSwitchedMessage>(_ => 
            {
                RefreshTexture();
            });
        }

        /// <summary>
        /// The network of the current instance sets the area that is filled, so a switched park is
        /// redrawn at its own size.
        /// </summary>
        private void RefreshTexture()
        {
            PathNetwork network = ServiceLocator.Instance.GetService<IInstanceManager>().Current.PathNetwork;
            var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();

            var height = network.GetHeight();
            var width = network.GetWidth();
            // SetPixels needs an array of exactly width * height colours. Because every element
            // has the same colour, the x-then-y fill order in GetColorArray does not affect the
            // result.
            var colors = GetColorArray(Color.white, width, height);
            Texture.SetPixels(0, 0, width, height, colors);

            var extensions = extensionManager.GetUserExtensions();
            foreach (var item in extensions)
            {
                var ext = extensionManager.GetExtensionDef(item.id);
                // Each extension definition gives the lower-left pixel and size of its rectangle;
                // SetPixel only changes the CPU copy until Apply runs.
                SetColor(Color.black, ext.Position.X, ext.Position.Y, ext.Width, ext.Height);
            }

            // Without Apply, the pixel writes above would stay invisible on screen.
            Texture.Apply();
        }

        private void SetColor(Color color, int xPos, int yPos, int width, int height)
        {
            // Covers the half-open ranges [xPos, xPos + width) and [yPos, yPos + height). For
            // example, xPos 2 with width 3 paints columns 2, 3 and 4.
            for (int x = xPos; x < xPos + width; x++)
            {
                for (int y = yPos; y < yPos + height; y++)
                {
                    Texture.SetPixel(x, y, color);
                }
            }
        }

        private Color[] GetColorArray(Color color, int width, int height)
        {
            Color[] colorArray = new Color[height * width];
            int counter = 0;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    colorArray[counter] = color;
                    counter++;
                }
            }
            return colorArray;
        }
    }
}

/*
 * Shows the pin's PinType as its text, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class TextPin : Pin
    {
        public Text textComponent;

        private void Update()
        {
            textComponent.text = Config.PinType;
        }
    }
}

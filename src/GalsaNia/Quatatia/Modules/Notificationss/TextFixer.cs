/*
 * Rewrites each listed label's text with itself on every frame, so every entry must be non-null.
 */
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notificationss
{
    using UnityEngine;

    public class TextFixer : MonoBehaviour
    {
        public Text[] labels;

        void Update()
        {
            foreach (var label in labels)
            {
                label.text += string.Empty;
            }
        }
    }
}

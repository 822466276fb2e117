/*
 * Button helper that plays a configured UI sound. It plays "click_fail" instead when the attached
 * Selectable is not interactable.
 */
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
    public class PlayUISound : MonoBehaviour
    {
        //kann in unity eingestellt werden
        public string Sound;

        public void PlaySound()
        {
            var selectable = GetComponent<Selectable>();
            // Without a Selectable on this object, the configured sound always plays.
            if (selectable != null && !selectable.interactable)
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("click_fail");
            }
            else
            {
                ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Sound);
            }
        }
    }
}

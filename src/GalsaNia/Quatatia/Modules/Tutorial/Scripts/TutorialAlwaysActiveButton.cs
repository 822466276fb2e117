/*
 * Marker that, while Active is true, keeps TutorialButton from disabling this object.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    public class TutorialAlwaysActiveButton : MonoBehaviour
    {
        public string Id;

        public bool Active { get; set; }
    }
}

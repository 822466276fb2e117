/*
 * Holds an Icon image and ProgressText label assigned in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks {
    public class StoryTaskCompletedViewModel : MonoBehaviour {

        public Image Icon;
        public Text ProgressText;
    }
}

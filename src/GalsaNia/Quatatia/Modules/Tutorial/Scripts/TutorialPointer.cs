/*
 * Attaches a pointer to a tutorial button and places it using the configuration's PointerConfig.
 * PointTo reparents the pointer under the button, applies anchors, offset and rotation, and plays
 * the optional animation. Update then shows the container only while the button's current sub-id
 * fits the configured one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    /// <summary>
    /// Image pointer.
    /// </summary>
    public class TutorialPointer : MonoBehaviour
    {
        public TutorialButton TargetButton { get; private set; }

        public Image Sprite;
        public Animation Animation;
        public GameObject Container;

        private GameObject _targetGO;
        private TutorialActiveButton _currentConfig;

        /// <summary>
        /// Sets the pointer to point to the specified button with a specific configuration.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="config">Config.</param>
        public void PointTo (TutorialButton button, TutorialActiveButton config)
        {
            TargetButton = button;
            _targetGO = button.gameObject;
            _currentConfig = config;
            
            // Passing false keeps the local layout, so the anchors set next are relative to the
            // button.
            transform.SetParent(_targetGO.transform, false);
            UpdatePosition();

            if (Animation != null)
            {
                Animation.Play();
            }
        }

        void Update()
        {
            if(TargetButton != null)
            {
                // A missing SubId reference is treated as an empty sub-id.
                string subId = TargetButton.SubId != null ? (string)TargetButton.SubId.Get() : string.Empty;
                // An empty configured sub-id matches any button; otherwise the container is shown
                // only on an exact match.
                if(_currentConfig.SubId == string.Empty || _currentConfig.SubId == subId)
                {
                    Container.SetActive(true);
                }
                else
                {
                    Container.SetActive(false);
                }
            }
        }

        private void UpdatePosition ()
        {
            if (_targetGO == null || _currentConfig == null)
            {
                return;
            }

            PointerConfig config = _currentConfig.Pointer;

            // The cast assumes the pointer has a RectTransform.
            RectTransform rt = transform as RectTransform;
            rt.anchorMin = config.AnchorMin;
            rt.anchorMax = config.AnchorMax;
            rt.anchoredPosition = config.Offset;
            rt.rotation = Quaternion.AngleAxis(config.Rotation, Vector3.forward);
        }
    }
}

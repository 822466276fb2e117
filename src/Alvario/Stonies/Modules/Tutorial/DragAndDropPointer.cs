/*
 * Animates a pointer image and an icon from one target to another, then fades both out and starts
 * again, with no end condition. Initialize stores the two targets, finds the UI camera, caches
 * both Image components, sets the icon sprite and starts MoveToCoroutine after the given delay.
 * Each target's position is turned into screen pixels, through the UI camera or through
 * Camera.main. The moving object is placed by converting screen points back to world points on the
 * plane of its own RectTransform. The coroutine stops only when the object is disabled or
 * destroyed.
 */
using System.Collections;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.Tutorial
{
    class DragAndDropPointer : MonoBehaviour
    {
        public GameObject AnimationTarget;
        public GameObject Pointer;

        private Target _from;
        private Target _to;

        private Camera _uiCamera;
        private Image _animationTarget;
        private Image _pointer;

        public void Initialize(Target from, Target to, string iconName, float delay)
        {
            _from = from;
            _to = to;
            // The camera is found by the object name "UICamera". If no such object exists, Find
            // returns null and GetComponent throws.
            _uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
            _animationTarget = AnimationTarget.GetComponent<Image>();
            _pointer = Pointer.GetComponent<Image>();

            _animationTarget.sprite = IconUtils.GetIcon(iconName);
            // The object stays at this fixed position while the delay runs, and the coroutine sets
            // the real start position afterwards.
            transform.position = new Vector3(999999, 9999999, 9999999);

            StartCoroutine(MoveToCoroutine(delay));
        }

        private IEnumerator MoveToCoroutine(float delay)
        {
            // The delay applies only once, and later passes start as soon as the fade ends.
            yield return new WaitForSeconds(delay);
            while (true)
            {
                // Full alpha is restored here because the previous pass faded both images out.
                _pointer.color = new Color(_pointer.color.r, _pointer.color.g, _pointer.color.b, 1);
                _animationTarget.color = new Color(_animationTarget.color.r, _animationTarget.color.g, _animationTarget.color.b, 1);
                // The start comes from GetFromPosition, while the end point comes
                // from GetToPosition.
                Vector3 fromWorld;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), GetFromPosition(), _uiCamera, out fromWorld);
                transform.position = fromWorld;

                float distance;

                do
                {
                    // The current position and the target are both read again every frame, so a
                    // target that moves is followed.
                    Vector3 screenPos = GetScreenPosition2D(transform.position);
                    Vector3 toPos = GetToPosition();

                    // Figure out how far to move.
                    distance = Vector3.Distance(screenPos, toPos);

                    // The speed is twice the remaining distance per second, so steps shrink near
                    // the target. With 100 pixels left and a 0.016 s frame, the step is 100 / 0.5
                    // * 0.016 = 3.2 pixels. The distance is measured before the step, so the loop
                    // ends after the frame on which that distance is 2 pixels or less.
                    Vector3 screenPoint = screenPos + (toPos - screenPos).normalized * (distance / 0.5f) * Time.deltaTime;
                    Vector3 worldPoint;
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), screenPoint, _uiCamera, out worldPoint);
                    transform.position = worldPoint;
                    
                    yield return new WaitForEndOfFrame();
                } while (distance > 2f);

                // Alpha drops by deltaTime each frame, so fading from 1 to 0.1 takes about 0.9
                // seconds. Only the pointer's alpha ends the loop.
                while (_pointer.color.a > 0.1f)
                {
                    _pointer.color = new Color(_pointer.color.r, _pointer.color.g, _pointer.color.b, _pointer.color.a - Time.deltaTime);
                    _animationTarget.color = new Color(_animationTarget.color.r, _animationTarget.color.g, _animationTarget.color.b, _animationTarget.color.a - Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        private Vector3 GetFromPosition()
        {
            // ScreenElement selects the UI camera for canvas elements and Camera.main for scene
            // objects. Both paths return pixel coordinates with z equal to 0.
            return _from.ScreenElement ? GetScreenPosition2D(_from.Go.transform.position) : GetScreenPosition3D(_from.Go.transform.position);
        }
        private Vector3 GetToPosition()
        {
            return _to.ScreenElement ? GetScreenPosition2D(_to.Go.transform.position) : GetScreenPosition3D(_to.Go.transform.position);
        }

        private Vector3 GetScreenPosition2D(Vector3 position)
        {
            Vector3 screenPosition = RectTransformUtility.WorldToScreenPoint(_uiCamera, position);
            return screenPosition;
        }

        private Vector3 GetScreenPosition3D(Vector3 position)
        {
            // Viewport coordinates run from 0 to 1, so scaling by the screen size gives pixels: a
            // viewport x of 0.25 on a 1920-pixel screen becomes 480.
            Vector3 screenPosition = Camera.main.WorldToViewportPoint(position);
            screenPosition = new Vector3(screenPosition.x * Screen.width,
                                         screenPosition.y * Screen.height, 0);
            return screenPosition;
        }

        private void SetAlpha(float newAlpha)
        {
            var color = AnimationTarget.GetComponent<Image>().color;
            color.a = newAlpha;
            AnimationTarget.GetComponent<Image>().color = color;

            color = Pointer.GetComponent<Image>().color;
            color.a = newAlpha;
            Pointer.GetComponent<Image>().color = color;
        }

        /// <summary>
        /// Pairs a target object with a flag that says whether its position is read as a UI element
        /// (true) or as a scene object (false).
        /// </summary>
        public struct Target
        {
            public GameObject Go;
            public bool ScreenElement;
        }
    }
}

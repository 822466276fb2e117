/*
 * Displays one HintConfig's text and icon in a layout, plays a wobble animation, and can expire
 * the hint on a timer. The renderer sets Config and then calls Refresh. A null Config clears the
 * text and deactivates the object. When LifeTime is positive, a coroutine publishes an expired
 * HideHintMessage unless the config has been replaced in the meantime.
 */
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class HintViewModel : MonoBehaviour
    {
        public Text Text;
        public Image Icon;
        public Animation Animation;
        public LayoutGroup Layout;
        /// <summary>
        /// True while the layout is shifted down 100 units for menu buttons.
        /// </summary>
        private bool _moved;

        public HintConfig Config { get; set; }

        public void Refresh()
        {
            if (Config == null)
            {
                if (Text != null)
                    Text.text = string.Empty;
                gameObject.SetActiveWithCheck(false);
                return;
            }

            gameObject.SetActiveWithCheck(true);
            // The shift is applied only on a change of ShowMenuButtons. For example, true then
            // true moves the layout once, and a later false moves it back up 100.
            if (_moved && !Config.ShowMenuButtons && Layout != null)
                Layout.transform.localPosition = Layout.transform.localPosition + new Vector3(0, 100, 0);
            else if (!_moved && Config.ShowMenuButtons && Layout != null)
                Layout.transform.localPosition = Layout.transform.localPosition - new Vector3(0, 100, 0);
            _moved = Config.ShowMenuButtons;
            if (Text != null)
                Text.text = Config.Text;

            if (Icon != null)
            {
                if (!string.IsNullOrEmpty(Config.Icon))
                {
                    Icon.gameObject.SetActiveWithCheck(true);
                    Icon.sprite = IconUtils.GetIcon(Config.Icon);
                }
                else
                    Icon.gameObject.SetActiveWithCheck(false);
            }

            if (Animation != null)
                Animation.PlayQueued("HintWobble", QueueMode.PlayNow);

            // Checked because coroutines cannot start on an inactive object. Each Refresh with a
            // positive LifeTime starts its own timer.
            if (Config.LifeTime > 0 && gameObject.activeInHierarchy)
                StartCoroutine(WaitForSecondsAndHide(Config.LifeTime));
        }

        private IEnumerator WaitForSecondsAndHide(float lifeTime)
        {
            // Captures the config so a hint that has been replaced or cleared, including set to
            // null, ends the coroutine instead of hiding the newer hint.
            var config = Config;
            yield return new WaitForSeconds(lifeTime);

            if (Config != config)
                yield break;
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                new HideHintMessage(this, Config.HintType, true)
                );
        }
    }
}

/*
 * A config drives the button: setting Config copies its label, icon and enabled flag onto the UI
 * at once. The click is wired once in Awake and only does something while a config is present.
 */
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
    // A button of a context menu, shown from its ContextMenuButtonConfig; a click runs the config's
    // ClickDelegate and, with CloseOnClick, closes the menu.
    public class ContextMenuButton : MonoBehaviour
    {
        public delegate void ContextMenuButtonClicked(ContextMenuButton button);

        public Text Label;
        public Image Icon;
        public Button Button;

        private ContextMenuButtonConfig _config;

        public ContextMenuButtonConfig Config
        {
            get { return _config; }
            set
            {
                // Refresh runs on every assignment; assigning null returns early and leaves the
                // previous label, icon and state showing.
                _config = value;
                Refresh();
            }
        }

        void Awake()
        {
            // Falls back to a Button on the same GameObject when none is assigned in the
            // inspector.
            if (Button == null)
            {
                Button = GetComponent<Button>();
            }
            if (Button != null)
            {
                // Added once in Awake, so Config can be replaced any number of times without
                // adding listeners.
                Button.onClick.AddListener(OnClick);
            }
        }

        public void OnClick()
        {
            if (_config == null)
            {
                return;
            }
            if (_config.ClickDelegate != null)
            {
                // The delegate runs before the menu closes, so it can still reach the menu through
                // this button.
                _config.ClickDelegate(this);
            }
            if (_config.CloseOnClick)
            {
                // GetComponentInParent also checks this GameObject, then each ancestor, and takes
                // the nearest ContextMenuBase.
                var menu = GetComponentInParent<ContextMenuBase>();
                if (menu != null)
                {
                    menu.Close();
                }
            }
        }

        private void Refresh()
        {
            if (_config == null)
            {
                return;
            }
            if (Label != null)
            {
                Label.text = _config.Label;
            }
            if (Icon != null)
            {
                // A null or empty icon name hides the Image instead of leaving a stale sprite.
                Icon.gameObject.SetActive(!string.IsNullOrEmpty(_config.Icon));
                if (!string.IsNullOrEmpty(_config.Icon))
                {
                    Icon.sprite = IconUtils.GetIcon(_config.Icon);
                }
            }
            if (Button != null)
            {
                // A disabled config makes the button non-interactable, so the click listener is
                // not raised.
                Button.interactable = _config.Enabled;
            }
        }
    }
}

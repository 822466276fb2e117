/*
 * Rebuilds the menu's buttons on each Init. Buttons from an earlier Init are destroyed, then one
 * prefab instance per configured button is created, parented under the layout group and given its
 * config.
 */
using System.Collections.Generic;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class EmployeeChooseJobMenu : ContextMenuBase
    {
        public LayoutGroup ButtonGroup;
        public GameObject ButtonPrefab;

        private List<ContextMenuButton> _buttons;

        public override void Init ()
        {
            base.Init ();

            // The list is created lazily because Init can run again on the same menu, and later
            // runs must find the old buttons.
            if (_buttons == null) {
                _buttons = new List<ContextMenuButton>();
            }

            foreach (ContextMenuButton button in _buttons) {
                Destroy(button.gameObject);
            }

            _buttons.Clear ();

            // With no button configs the menu stays empty after the old buttons are cleared.
            if (Config.Buttons != null) {
                foreach (ContextMenuButtonConfig buttonConfig in Config.Buttons) {
                    GameObject button = Instantiate (ButtonPrefab);
                    ContextMenuButton buttonScript = button.GetComponent<ContextMenuButton> ();

                    // Passing false keeps the prefab's local values, so the layout group positions
                    // the new button.
                    button.transform.SetParent (ButtonGroup.transform, false);
                    _buttons.Add (buttonScript);

                    buttonScript.Config = buttonConfig;
                }
            }
        }
    }
}

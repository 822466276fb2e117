/*
 * Shows the tab button for one painting theme and updates it from the selected theme passed to
 * ChangeState. _isActive records whether this tab is currently drawn as selected.
 */
namespace Quatatia.Modules.CavePaintings.UI{
    using System.Linq;
    using GalsaNia.Core.Service;
    using UnityEngine;
    using UnityEngine.UI;

    public class ThemeSelectionButton: MonoBehaviour {
        public Paintings.PaintingThemes PaintingTheme;
        public RectTransform RTButton;
        public GameObject GOLocked;
        public GameObject GOActiveBg;
        public GameObject GOInactiveBg;
        public float OffsetActive;
        private bool _isActive;

        private void Start() {
        }

        public void ChangeState(Paintings.PaintingThemes theme) {
            var paintingsManager = ServiceLocator.Instance.GetService<IPaintingsManager>();

            var allowedThemes = paintingsManager.GetAllowedThemes();
            // A theme missing from the allowed list is shown locked, with the inactive background
            // and a disabled button. _isActive and the button position are left unchanged.
            if(!allowedThemes.Contains(PaintingTheme)) {
                GOLocked.SetActive(true);
                GOActiveBg.SetActive(false);
                GOInactiveBg.SetActive(true);
                GetComponent<Button>().interactable = false;
                return;
            }

            GOLocked.SetActive(false);
            GetComponent<Button>().interactable = true;

            // An inactive tab for another theme stays as it is, and so does an active tab for the
            // selected theme. Only a switch in either direction swaps the backgrounds and moves
            // the button down by OffsetActive or back to zero.
            if(PaintingTheme != theme && !_isActive) {
                return;
            }

            if(_isActive) {
                if(PaintingTheme != theme) {
                    _isActive = false;
                    GOActiveBg.SetActive(false);
                    GOInactiveBg.SetActive(true);
                    RTButton.localPosition = new Vector3(0f, 0f, 0f);
                }
            } else if(PaintingTheme == theme) {
                _isActive = true;
                GOActiveBg.SetActive(true);
                GOInactiveBg.SetActive(false);
                RTButton.localPosition = new Vector3(0f, -OffsetActive, 0f);
            }
        }
    }
}

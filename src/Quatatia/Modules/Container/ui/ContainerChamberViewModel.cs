/*
 * Draws one chamber tile. Null data shows only the locked overlay. Otherwise the name comes from
 * the ChamberId + "_name" localisation key. Unlocked chambers show a preview image and a torch,
 * and locked ones show the locked sign instead.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Quatatia.Modules.Container.ui
{
    public class ContainerChamberViewModel : ViewModelBehavior
    {
        public GameObject GOTitleSign;
        public Text TxtRoomName;
        public Image ImgRoomPreview;
        public GameObject ActionRequired;
        public GameObject GOLockedOverlay;
        public GameObject GOLockedSign;
        public GameObject GOTorch;

        private ContainerChamberViewData _data;
        public ContainerChamberViewData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        protected override void Init()
        {
            base.Init();
        }

        private void Refresh()
        {
            if (Data == null)
            {
                GOTitleSign.SetActive(false);
                GOTorch.SetActive(false);
                GOLockedOverlay.SetActive(true);
                GOLockedSign.SetActive(false);
                return;
            }

            GOTitleSign.SetActive(true);
            GOLockedOverlay.SetActive(false);
            TxtRoomName.text = Loca.Get(Data.ChamberId + "_name");
            ImgRoomPreview.gameObject.SetActive(Data.IsUnlocked);
            if (Data.IsUnlocked)
            {
                // The icon path is built from the chamber id, so each unlocked chamber needs a
                // matching containers/icon_<id>_preview icon.
                ImgRoomPreview.sprite =
                    IconUtils.GetIcon("containers/icon_" + Data.ChamberId + "_preview");
            }
            ActionRequired.SetActive(Data.ActionRequired);
            GOLockedSign.SetActive(!Data.IsUnlocked);
            GOTorch.SetActive(Data.IsUnlocked);
        }
    }
}

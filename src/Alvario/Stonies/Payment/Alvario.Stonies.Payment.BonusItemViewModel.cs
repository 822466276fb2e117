/*
 * Shows one bonus reward as an icon and a count. Setting Data refreshes the bound Image and Text
 * at once, and the whole object is hidden when Data is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Payment
{
    public class BonusItemData
    {
        public Sprite IconSprite;
        public int Count;
    }

    public class BonusItemViewModel : MonoBehaviour
    {
        public Image ImgIcon;
        public Text TxtCount;

        private BonusItemData _data;

        public BonusItemData Data
        {
            get { return _data; }
            set
            {
                this._data = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (Data == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);
            // The count label shows only for two or more, e.g. Count 1 hides "x1" and Count 3
            // shows "x3"; the text is set even when hidden.
            this.TxtCount.gameObject.SetActive(Data.Count > 1);
            this.TxtCount.text = "x" + Data.Count;
            this.ImgIcon.sprite = Data.IconSprite;
        }
    }
}

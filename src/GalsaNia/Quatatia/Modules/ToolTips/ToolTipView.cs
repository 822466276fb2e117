using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.ToolTips
{
	/// <summary>
	/// Displays a ToolTipConfig: the text label is written only when its value differs, and the
	/// icon image is shown with the config's sprite or hidden when there is none. Both fields must
	/// be assigned in the prefab.
	/// </summary>
	public class ToolTipView : BaseToolTipView<ToolTipConfig>
	{
		public Text tooltipText;

		public Image Icon;
		
		public bool IsActive
		{
			get
			{
				return gameObject.activeSelf;
			}
		}
        
		public override void SetData(ToolTipConfig data)
		{

			if (tooltipText.text != data.Text)
			{
				tooltipText.text = data.Text;
			}

            if(data.Icon != null)
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = data.Icon;
            }
            else
            {
                Icon.gameObject.SetActive(false);
            }

		}
    }
}

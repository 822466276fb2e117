/*
 * Unity component that shows a missing equipment template's product image and description; setting
 * Equipment refreshes the view at once, and a null value hides the image object but leaves the
 * description text as it was.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Equipment
{
    public class MissingEquipmentViewModel : MonoBehaviour
    {		
	    public Image ImgEquipment;
	    public Text TxtEquipmentDescription;
		
		private IEquipmentTemplate _equipment;

		public IEquipmentTemplate Equipment
		{
			get
			{
				return _equipment;
			}
			set
			{
				_equipment = value;
				Refresh();
			}
		}

		private void Refresh()
		{
			if (this.Equipment == null)
			{
				this.ImgEquipment.gameObject.SetActive(false);
				return;
			}
			this.ImgEquipment.sprite = ProductUtils.GetProductImageSprite(this.Equipment.ProductTemplate);
			this.TxtEquipmentDescription.text = this.Equipment.ProductTemplate.DescriptionTranslation;
		}
	}
}

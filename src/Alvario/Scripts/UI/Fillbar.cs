using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Scripts.UI
{
	// A progress bar: Value 0 is empty, 1 is full; the image's fill shows it, held within 0..1.
	public class Fillbar : MonoBehaviour
	{
		public Image FillImage;

		private float _value;

		public float Value
		{
			get { return _value; }
			set
			{
				_value = value;
				if (FillImage != null)
				{
					FillImage.fillAmount = Mathf.Clamp01(value);
				}
			}
		}
	}
}

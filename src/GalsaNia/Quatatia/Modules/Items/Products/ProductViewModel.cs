using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products;
namespace GalsaNia.Quatatia.Modules.Items.Products
{
	/// <summary>
	/// Shows a product's icon and name, and switches to the placeholder when no template is set.
	/// </summary>
	public class ProductViewModel : ViewModelBehavior
	{
		/// <summary>
		/// The sprite controller to update
		/// </summary>
		public ProductImage ProductImage;
		
		/// <summary>
		/// The product placeholder to hide if a product is valid
		/// </summary>
		public Image Placeholder;

		/// <summary>
		/// Optional: A field to render the name
		/// </summary>
		public Text Name;

		public IProductTemplate Template
		{
			get { return _template; }
			// Each assignment refreshes the view immediately, even when the value has not changed.
			set
			{
				_template = value;
				Refresh();
			}
		}

		private IProductTemplate _template;
		
		protected virtual void Refresh()
		{
			// With no placeholder assigned, the whole object is hidden when there is no template
			// and shown when one is set.
			if (Template == null)
			{
				if (Placeholder != null)
				{
					Placeholder.gameObject.SetActive(true);
				}
				else
				{
					gameObject.SetActive(false);
				}

				if (ProductImage != null)
				{
					ProductImage.Product = null;
				}

				return;
			}

			if (Placeholder != null)
			{
				Placeholder.gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}

			if (Name != null)
			{
				Name.text = Template.Translation;
			}
			
			if (ProductImage != null)
			{
				ProductImage.gameObject.SetActive(true);
				ProductImage.Product = Template;
			}
		}
	}
}

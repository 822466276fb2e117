using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Items.Food;
/// <summary>
/// Shows a product icon and tints it with an overlay when the food is not fresh.
/// </summary>
public class ProductImage : MonoBehaviour
{
	public Image Image;
	public Image RottenOverlay;

	/// <summary>
	/// The default icon that will be displayed if the product is not set. This is used to make sure there is no
	/// leftover icon from the editor.
	/// </summary>
	public Sprite PlaceholderIcon;

	/// <summary>
	/// The product to be used to retrieve the Icon
	/// </summary>
	public IProductTemplate Product
	{
		set
		{
			product = value;
			Refresh();
		}
		get { return product; }
	}

	IProductTemplate product;

	void Refresh()
	{
		if (Product != null)
		{
			// Only products carrying food extension data can be rotten.
			var isRotten = Product.HasExtensionData<IFoodTemplate>() && !Product.GetExtensionData<IFoodTemplate>().IsFreshFood;
			if(RottenOverlay != null){
				RottenOverlay.gameObject.SetActive(isRotten);
			}
			if(isRotten){
				Image.color = new Color(0.72f, 1f, 0.71f);
			}else{
				Image.color = Color.white;
			}
			Image.gameObject.SetActive(true);
			// Subclasses can change the sprite source by overriding GetProductImageSprite.
			Image.sprite = GetProductImageSprite(Product);
		}
		else
		{
			// With no template, the image is hidden unless a placeholder icon is set.
			Image.gameObject.SetActive(PlaceholderIcon != null);
			Image.sprite = PlaceholderIcon;
			if(RottenOverlay != null){
				RottenOverlay.gameObject.SetActive(false);
			}
		}

	}	
		
	protected virtual Sprite GetProductImageSprite(IProductTemplate product)
	{
		return ProductUtils.GetProductImageSprite(product);
	}

}

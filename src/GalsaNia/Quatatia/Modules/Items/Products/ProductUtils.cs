/*
 * Loads product icon sprites from Resources by skin name and caches them per product id. The
 * string overload resolves the template through IProductManager and returns null for an unknown
 * id.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
	public static class ProductUtils
	{
		/// <summary>
		/// Filled only with sprites that loaded; shared across all callers for the life of the
		/// process.
		/// </summary>
		private static Dictionary<string ,Sprite> _sprites = new Dictionary<string, Sprite>();

		public static Sprite GetProductImageSprite(IProductTemplate product)
		{
			return GetSprite(product);
		}

		public static Sprite GetProductImageSprite(string productId)
		{
			var product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(productId);
			if(product!=null)
			{
				return GetSprite(product);
			}

			return null;
		}

		private static Sprite GetSprite(IProductTemplate product)
		{
			Sprite sprite;
			if (_sprites.TryGetValue((string)product.Id, out sprite))
			{
				return sprite;
			}
			
			sprite = Resources.Load<Sprite>("Sprites/Icons/"+product.Skin);
			if (sprite != null)
			{
				_sprites.Add((string)product.Id, sprite);
				return sprite;
			}
			
			// Fallback icon is not cached, so a product without a sprite loads this on every call.
			sprite = Resources.Load<Sprite>("Sprites/Icons/icon_sprite_missing");
			return sprite;
		}
	}
}

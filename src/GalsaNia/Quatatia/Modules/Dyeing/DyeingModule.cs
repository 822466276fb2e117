/*
 * Lets an entity's clothing be recoloured per clothing category and later restored. Dye reads and
 * writes the owner's ColorSchemeModule and keeps the colour a category had before its first dye in
 * _base; UnDye writes that colour back and forgets it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Dyeing
{
	public class DyeingModule : IGameEntityModule
	{
		/// <summary>
		/// Holds the pre-dye colour for each category; a key being present is what marks the
		/// category as currently dyed.
		/// </summary>
		private Dictionary<ClothingType, Color> _base = new Dictionary<ClothingType, Color>();

		public DyeingModule()
		{
		}

		public GameEntity Owner
		{
			get;
			set;
		}

		private Color GetColor(ClothingType category, ColorSchemeModule csm)
		{
			switch (category)
			{
				case ClothingType.Accessory:
					return csm.AccessoryColor;

				case ClothingType.Cloth:
					return csm.ClothColor;

				case ClothingType.Shoe:
					return csm.ShoeColor;
			}
			return default(Color);
		}

		private void SetColor(ClothingType category, ColorSchemeModule csm, Color color)
		{
			switch (category)
			{
				case ClothingType.Accessory:
					csm.AccessoryColor = color;
					break;

				case ClothingType.Cloth:
					csm.ClothColor = color;
					break;

				case ClothingType.Shoe:
					csm.ShoeColor = color;
					break;
			}
		}

		public bool IsDyed(ClothingType category)
		{
			return _base.ContainsKey(category);
		}

		public void Dye(ClothingType category, Color color)
		{
			if (Owner.HasModule<ColorSchemeModule>())
			{
				ColorSchemeModule module = Owner.GetModule<ColorSchemeModule>();

				// Only the first dye records the original, so dyeing red and then blue still
				// restores the colour from before red.
				if (!IsDyed(category))
				{
					_base.Add(category, GetColor(category, module));
				}

				SetColor(category, module, color);
			}
		}

		internal void UnDye(ClothingType category)
		{
			if (IsDyed(category))
			{
				// Dye runs while the key still exists, so it skips recording and just writes the
				// stored colour; removing the key first would record the dyed colour as the base.
				Dye(category, _base[category]);
				_base.Remove(category);
			}
		}
	}
}

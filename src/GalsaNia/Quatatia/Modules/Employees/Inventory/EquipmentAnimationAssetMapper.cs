/*
 * Static lookup tables that pick an animation asset name for an equipment type such as "axe".
 * TypeEquipmentMapping lists the product ids counting as that type, EquipmentAssetMapping gives
 * each such product's asset, and DefaultAssetMapping gives the asset when no listed product is
 * equipped.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Inventory
{
	public static class EquipmentAnimationAssetMapper
	{
		public static Dictionary<string, List<string>> TypeEquipmentMapping = new Dictionary<string, List<string>>
		{
			{"hammer", new List<string> {"product_stone_hammer", "product_marble_hammer"}},
			{"axe", new List<string> {"product_stone_axe", "product_marble_axe"}},
			{"biface", new List<string> {"product_biface"}},
			{"shovel", new List<string> {"product_wooden_shovel"}},
			{"hinge", new List<string> {"product_fishing_rod", "product_golden_fishing_rod"}},
			{"knife", new List<string> {"product_knife_stone", "product_knife_obsidian"}}
		};

		/// <summary>
		/// Every product id in TypeEquipmentMapping needs an entry here; several products share one
		/// asset, as both knives map to product_bone_knife.
		/// </summary>
		public static Dictionary<string, string> EquipmentAssetMapping = new Dictionary<string, string>
		{
			{"product_stone_hammer", "Hammer_Antler"},
			{"product_marble_hammer", "product_marble_hammer"},
			{"product_stone_axe", "product_stone_axe"},
			{"product_marble_axe", "product_marble_axe"},
			{"product_biface", "product_biface"},
			{"product_wooden_shovel", "product_wooden_shovel"},
			{"product_fishing_rod", "product_hinge"},
			{"product_golden_fishing_rod", "product_golden_fishing_rod"},
			{"product_knife_stone", "product_bone_knife"},
			{"product_knife_obsidian", "product_bone_knife"}
		};

		/// <summary>
		/// Keys must match TypeEquipmentMapping's keys, since the lookup falls back here by the
		/// same type name.
		/// </summary>
		public static Dictionary<string, string> DefaultAssetMapping = new Dictionary<string, string>
		{
			{"hammer", "Hammer_Antler"},
			{"axe", "product_stone_axe"},
			{"biface", "product_biface"},
			{"shovel", "product_wooden_shovel"},
			{"hinge", "product_hinge"},
			{"knife", "product_bone_knife"}
		};
	}
}

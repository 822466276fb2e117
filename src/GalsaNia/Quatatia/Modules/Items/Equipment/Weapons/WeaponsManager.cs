/*
 * Supplies weapon-specific template data to the equipment system. The constructor hands the
 * message bus, product manager and equipment manager to the base class, and the manager reports
 * priority 6. For templates whose categories include Weapon, it reads a numeric "range" from the
 * JSON into a VOWeaponTemplate. Other templates and all equipment instances get null.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Weapons
{
	public class WeaponsManager
	: SpecificEquipmentManager
	, IWeaponsManager
	, ISpecificEquipmentManager
	{
		public WeaponsManager(
			GalsaNia.Core.Messages.IMessageBus bus,
			IProductManager productManager,
			IEquipmentManager equipmentManager
		) : base(bus, productManager, equipmentManager)
		{
		}

		public override int PriorityNum { get { return 6; } }
		
		public override IEquipmentTemplateExtension GetExtensionData(IProductTemplate template, Newtonsoft.Json.Linq.JToken data)
		{
			if (ValidateCategories(template.Categories))
			{
				// A missing "range" key or non-numeric text throws here.
				return new VOWeaponTemplate()
				{
					Range = (double)data["range"],
				};
			}
			return null;
		}
		
		public override IEquipmentExtension GetExtensionData(VOEquipment equipment, IEquipmentTemplate template)
		{
			return null;
		}

		public override bool ValidateCategories(IEnumerable<ProductCategory> categories)
		{
			// Null categories count as not a weapon rather than throwing.
			if (categories != null && categories.Contains(ProductCategory.Weapon))
			{
				return true;
			}
			return false;
		}

		protected override void InitializeSelf()
		{
			// Initialization only sets this flag; no other setup is done.
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
		}

	}

}

/*
 * Holds the dye color parsed for a dye product template, plus a link back to that template.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Dye
{
	public class VODyeTemplate : IDyeTemplate, IProductTemplateExtension, IExtensionData
	{
		public DyeColor Color { get; set; }

		public IProductTemplate ProductTemplate { get; set; }
	}
}

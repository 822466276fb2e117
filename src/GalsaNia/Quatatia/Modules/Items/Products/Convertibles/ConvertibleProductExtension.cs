/*
 * A conversion rule attached to a product template. RequiredAmount units convert into ResultAmount
 * units of the product whose template id is Result. The JSON names are snake_case, and Result
 * binds by its property name.
 */
using Newtonsoft.Json;

using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
	public class ConvertibleProductExtension : IProductTemplateExtension, IExtensionData
	{
		public ConvertibleProductExtension ()
		{
		}

		public IProductTemplate ProductTemplate {
			get;
			set;
		}

		[JsonProperty("required_amount")]
		public int RequiredAmount {
			get;
			set;
		}

		public string Result {
			get;
			set;
		}

		[JsonProperty("result_amount")]
		public int ResultAmount {
			get;
			set;
		}
	}
}

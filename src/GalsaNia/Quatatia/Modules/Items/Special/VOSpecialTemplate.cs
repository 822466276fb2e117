/*
 * Carries the special type of a product template, built by SpecialManager from the template's
 * special JSON, with ProductTemplate as the back reference to its owner.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Special
{
    public class VOSpecialTemplate : ISpecialTemplate
    {
        #region IProductTemplateExtension implementation

        public IProductTemplate ProductTemplate { get; set; }

        #endregion

        #region ISpecialTemplate implementation

        public SpecialType Type { get; set; }

        #endregion


    }
}

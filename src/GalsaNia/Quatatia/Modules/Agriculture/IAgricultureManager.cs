using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Agriculture
{
    /// <summary>
    /// Gives seed products their seed data, which fields use to grow and harvest them.
    /// </summary>
    public interface IAgricultureManager : IInitializable, IProductTemplateExtender
    {
    }
}

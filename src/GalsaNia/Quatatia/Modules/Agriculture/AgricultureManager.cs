using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Agriculture
{
    /// <summary>
    /// Registers with the product manager so that product templates in the Seed category get a
    /// VOSeedInfoTemplate: growth duration, harvest results and the worker requirements.
    /// </summary>
    public class AgricultureManager : InitializableService, IAgricultureManager
    {
        public AgricultureManager(IMessageBus bus, IProductManager productManager) : base(bus)
        {
            // Registered at once, so the seed data is there whenever the products are read.
            productManager.RegisterProductInfoHandler(this);
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        /// <summary>
        /// The seed values are read from the template's "seed" block, or from the template data
        /// itself when it has none. A seed without its own id or skin takes the product's.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if (template.Categories == null || !template.Categories.Contains(ProductCategory.Seed))
            {
                return null;
            }

            JToken seedData = data["seed"] ?? data;
            VOSeedInfoTemplate seed = RemoteServices.Converter.DeserializeObject<VOSeedInfoTemplate>(seedData.ToString(Formatting.None));
            if (seed.Id == null)
            {
                seed.Id = template.Id;
            }
            if (string.IsNullOrEmpty(seed.Skin))
            {
                seed.Skin = template.Skin;
            }
            return seed;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }
    }
}

/*
 * Builds and indexes animal-food data for product templates. InitializeSelf registers the manager
 * with the product manager as a template handler. Each template in the AnimalFood category that is
 * passed to GetExtensionData has its "animal_food_types" field read into a VOAnimalFoodTemplate,
 * which is added to an in-memory list and returned. GetTemplatesForFoodTypes later searches that
 * list, and DeInitializeSelf empties it.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Animals.Feed
{
    public class AnimalFoodManager : InitializableService, IProductTemplateExtender, IAnimalFoodManager
    {
        private IProductManager _productManager;

        private List<IAnimalFoodTemplate> _foodTemplates;

        public AnimalFoodManager(IMessageBus bus, IProductManager productManager) : base(bus)
        {
            _productManager = productManager;
            _foodTemplates = new List<IAnimalFoodTemplate>();
        }

        public override int PriorityNum
        {
            get
            {
                return 6;
            }
        }

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Normal;
            }
        }

        protected override void DeInitializeSelf()
        {
            _foodTemplates.Clear();
        }

        protected override void InitializeSelf()
        {
            _productManager.RegisterProductInfoHandler(this);
            // Set only after registration, so the service counts as initialized once it can
            // receive template callbacks.
            IsInitializedSelf = true;
        }

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            // Templates outside the AnimalFood category get null and are not stored, so they never
            // appear in GetTemplatesForFoodTypes.
            if (template.Categories.Contains(ProductCategory.AnimalFood))
            {
                List<string> foodTypes = new List<string>();
                // A missing field gives an empty FoodTypes list. A scalar such as "meat" becomes
                // ["meat"]. An array such as ["meat","fish"] gives two entries, each taken through
                // ToString.
                if (data["animal_food_types"] != null)
                {
                    if (data["animal_food_types"] is JArray)
                    {
                        foreach (JToken item in data["animal_food_types"])
                        {
                            foodTypes.Add(item.ToString());
                        }
                    }
                    else
                    {
                        foodTypes.Add(data["animal_food_types"].ToString());
                    }
                }
                VOAnimalFoodTemplate extension = new VOAnimalFoodTemplate
                {
                    Id = template.Id,
                    FoodTypes = foodTypes
                };
                // Every call appends and nothing is keyed by Id, so a template passed twice is
                // stored twice and is returned twice by later searches.
                _foodTemplates.Add(extension);
                return extension;
            }
            return null;
        }

        public GalsaNia.Quatatia.Modules.Items.Products.IUserProductExtension GetExtensionData(GalsaNia.Quatatia.Modules.Items.Products.IUserProduct product, Newtonsoft.Json.Linq.JToken data)
        {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }

        /// <summary>
        /// Returns each stored template that shares at least one type with the query, in
        /// registration order. Example: a template with ["meat","fish"] and a query of
        /// ["fish","meat"] is returned once, because the break stops at the first hit. An empty
        /// query returns an empty list. foodTypes is enumerated again for every type checked, so a
        /// lazy sequence is re-run each time.
        /// </summary>
        public IEnumerable<IAnimalFoodTemplate> GetTemplatesForFoodTypes(IEnumerable<string> foodTypes)
        {
            List<IAnimalFoodTemplate> result = new List<IAnimalFoodTemplate>();
            foreach (IAnimalFoodTemplate template in _foodTemplates)
            {
                foreach (string t in template.FoodTypes)
                {
                    if (foodTypes.Contains(t))
                    {
                        result.Add(template);
                        break;
                    }
                }
            }
            return result;
        }

        public bool IsAnimalFood(IProductTemplate template)
        {
            return template.Categories.Contains(ProductCategory.AnimalFood);
        }
    }
}

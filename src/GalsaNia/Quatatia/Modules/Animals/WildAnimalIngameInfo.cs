/*
 * Fills an in-game info panel for a wild animal: a localized title, a list of possible result
 * products and a list of usable equipment. Init picks hunting data when the template has HuntInfo
 * and collecting data otherwise, builds both lists as ProductUserCount entries, and pushes them
 * into two ListProviders. Each provider calls back into a per-item update method.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public class WildAnimalIngameInfo : IngameInfo
    {
        public Text TxtTitle;

        public Text TxtUsableEquipment;

        public Text TxtPossibleResults;

        public ListConfig ResultListConfig;

        public ListConfig EquipmentListConfig;

        private ListProvider<ProductUserCount, ProductQuantity> _resultListContentProvider;

        private ListProvider<ProductUserCount, ProductQuantity> _equipmentListContentProvider;

        private AnimalDataProvider _animal;

        private List<ProductUserCount> _possibleProducts;

        private List<ProductUserCount> _usableEquipment;


        /// <summary>
        /// Always true, so this panel does not follow the base class's always-show behaviour.
        /// </summary>
        protected override bool IgnoreAlwaysShow
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The list providers are created only on the first Init and reused afterwards. The product
        /// and equipment lists are rebuilt on every call, so opening the panel again never adds
        /// duplicates.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Turns off the base class's scaling and follow-entity flags for this panel.
            this._doScale = false;
            this._moveWithEntity = false;

            if (this._resultListContentProvider == null)
            {
                this._resultListContentProvider = new ListProvider<ProductUserCount, ProductQuantity>(this.ResultListConfig)
                {
                    UpdateDelegate = this.UpdateResultListItem
                };
            }

            if (this._equipmentListContentProvider == null)
            {
                this._equipmentListContentProvider = new ListProvider<ProductUserCount, ProductQuantity>(this.EquipmentListConfig)
                {
                    UpdateDelegate = this.UpdateEquipmentListItem
                };
            }

            this._animal = this.Entity.GetModule<AnimalDataProvider>();

            this._usableEquipment = new List<ProductUserCount>();
            this._possibleProducts = new List<ProductUserCount>();

            var productManager = ServiceLocator.Instance.GetService<IProductManager>();

            // A non-null HuntInfo selects the hunting path. Results then come from LootInfo, with
            // each loot amount as the count, and equipment comes from the hunt activity types.
            if (this._animal.Template.HuntInfo != null)
            {
                this._animal.Template.LootInfo.Loot.ForEach(l => this._possibleProducts.Add(new ProductUserCount
                 {
                     Product = productManager.GetTemplate(l.product_id),
                     Count = l.amount
                 }));

                foreach (var equipmentTemplate in ServiceLocator.Instance.GetService<IEquipmentManager>().GetEquipmentForActivityTypes(this._animal.HuntInfo.ActivityTypes))
                {
                    // Equipment entries always carry a count of 1, since they list which tools
                    // qualify, not quantities.
                    this._usableEquipment.Add(new ProductUserCount { Product = equipmentTemplate.ProductTemplate, Count = 1 });
                }

                this.TxtUsableEquipment.text = Loca.Get("animal_possible_weapons");
            }
            else
            {
                // Without HuntInfo the animal is treated as collectable: results and equipment
                // come from CollectInfo.
                this._animal.Template.CollectInfo.Results.ForEach(c => this._possibleProducts.Add(new ProductUserCount
                {
                    Product = productManager.GetTemplate(c.ProductId),
                    Count = c.Quantity
                }));

                foreach (var equipmentTemplate in ServiceLocator.Instance.GetService<IEquipmentManager>().GetEquipmentForActivityTypes(this._animal.Template.CollectInfo.ActivityTypes))
                {
                    this._usableEquipment.Add(new ProductUserCount { Product = equipmentTemplate.ProductTemplate, Count = 1 });
                }

                this.TxtUsableEquipment.text = Loca.Get("animal_needed_equipment");
            }

            this.TxtPossibleResults.text = Loca.Get("animal_possible_results");
            // The title key is built from the template id, e.g. an id "deer" gives
            // "animal_deer_name".
            this.TxtTitle.text = Loca.Get("animal_" + this._animal.Template.id.Value + "_name");

            this._resultListContentProvider.UpdateData(this._possibleProducts);
            this._equipmentListContentProvider.UpdateData(this._usableEquipment);
        }

        /// <summary>
        /// Clears UnlockableProductText on the data object itself before binding, so that text is
        /// blank for equipment entries from then on.
        /// </summary>
        private void UpdateEquipmentListItem(ProductQuantity vm, ProductUserCount data)
        {
            data.UnlockableProductText = string.Empty;
            vm.ShowUserCount = false;
            vm.ProductCount = data;
        }


        private void UpdateResultListItem(ProductQuantity vm, ProductUserCount data)
        {
            vm.ShowUserCount = false;
            vm.ProductCount = data;
        }
    }
}

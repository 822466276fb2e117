/*
 * Takes products from the product manager and adds them to a construction site's resource list.
 * While the site has a completion time, it also extends that time by the added work. The change is
 * published on the message bus and sent with the instance id, product id and amount.
 */
namespace GalsaNia.Quatatia.Modules.Construction.Commands {
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Commands;
    using GalsaNia.Quatatia.Modules.Construction.Messages;
    using GalsaNia.Quatatia.Modules.Construction.Park;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using UnityEngine;

    public class AddMaterialCommand: AbstractCommand {
        private ConstructionDataProvider _dataProvider;
        private IProductTemplate _productTemplate;
        private int _amount;

        public AddMaterialCommand(IMessageBus messageBus, ConstructionDataProvider dataProvider, IProductTemplate productTemplate, int amount = 1) {
            _dataProvider = dataProvider;
            _productTemplate = productTemplate;
            _amount = amount;
        }

        protected override void ExecuteCommand() {
            _productManager.RemoveProduct(_productTemplate, _amount);

            // First throws if the site has no resource entry for this product id.
            var resource = _dataProvider.Data.Resources.First(each => each.product_id == (string)_productTemplate.Id);
            resource.count += _amount;

            if(_dataProvider.Data.CompletionTime != null) {
                // Seconds to add are floor(time per resource × amount ÷ WorkBonus). For 30 s per
                // unit, 2 units and a bonus of 1.5, this is floor(60 × 0.667) = 40.
                var time = Mathf.FloorToInt(_dataProvider.GetTimePerResource() * _amount * (1f / _dataProvider.Data.WorkBonus));
                // A completion time that has already passed is replaced by one built from the new
                // delta instead of being extended.
                if( _dataProvider.Data.CompletionTime.GetRemainingSeconds() < 0) {
                    _dataProvider.Data.CompletionTime = EpochTime.FromDelta(time);
                } else {
                    _dataProvider.Data.CompletionTime.Add(System.TimeSpan.FromSeconds(time));
                }
                resource.processed = resource.count;
            }

            _messageBus.Publish(new MaterialAddedMessage(this, _dataProvider));
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("construction_instance_id", _dataProvider.Id);
            data.Add("product_id", _productTemplate.Id);
            data.Add("amount", _amount);
        }

        public override string CommandName {
            get {
                return "addMaterialToConstruction";
            }
        }
    }
}

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Messages;
using GalsaNia.Quatatia.Modules.Agriculture.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Agriculture.Commands
{
    /// <summary>
    /// Plants a seed on an empty field: the needed amount of seeds leaves the warehouse and the
    /// field waits for a worker, whose assignment starts the growth.
    /// </summary>
    public class AddSeedCommand : AbstractCommand
    {
        private FieldDataProvider _dataProvider;
        private IProductTemplate _seed;
        private int _amount;

        public override string CommandName
        {
            get
            {
                return "addSeed";
            }
        }

        public AddSeedCommand(FieldDataProvider dataProvider, IProductTemplate seed)
        {
            _dataProvider = dataProvider;
            _seed = seed;
        }

        protected override void ExecuteCommand()
        {
            _amount = _dataProvider.Template.NeededSeedAmount;
            _productManager.RemoveProduct(_seed, _amount);

            _dataProvider.Data.CurrentSeed = _seed.Id;
            // Growth has not started yet; it starts when the first worker arrives.
            _dataProvider.Data.CompletionTime = null;

            _messageBus.Publish(new SeedAddedToFieldMessage(_dataProvider));
            _messageBus.Publish(new EntityStateChangedMessage(this, _dataProvider.Owner));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("product_id", _seed.Id);
            data.Add("amount", _amount);
        }
    }
}

/*
 * Places a reward pet through the server, sending its prototype, cell position, rotation, scale
 * and the id to force on the new entity. When the server answers, the charge time, upcoming
 * rewards and use count from the reply are copied into the pet's data, in place of the values it
 * held before.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.Commands;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Pets.commands
{
    class CreatePetsCommand : CreateEntityCommand
    {
        private PetsDataProvider _dataProvider;

        public CreatePetsCommand(string name, PetsDataProvider dataProvider) : base(name, dataProvider, null)
        {
            _dataProvider = dataProvider;
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("prototype_id", _entity.Template.id);
            data.Add("cell_x", _entity.Data.cell_x);
            data.Add("cell_y", _entity.Data.cell_y);
            data.Add("rotation", _entity.Data.Rotation);
            data.Add("scale", _entity.Data.Scale);
            // Sends NewId so the server stores the entity under the id it already has on this
            // side.
            data.Add("forced_id", NewId);
        }

        public override string CommandName
        {
            get { return "createRewardPets"; }
        }

        public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
        {
            base.ActionDone(result);

            var createPetsResult = new CreatePetsResult();
            // The reply is read into CreatePetsResult, and the three fields below then replace the
            // pet's stored values.
            Core.WebServices.RemoteServices.Converter.PopulateObject(createPetsResult, result.data.ToString(Formatting.None));
            _dataProvider.Data.next_charge_time = createPetsResult.NextChargeTime;
            _dataProvider.Data.next_rewards = createPetsResult.NextRewards;
            _dataProvider.Data.times_used = createPetsResult.TimesUsed;
        }
    }

}

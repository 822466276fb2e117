/*
 * Creates a decoration entity through the base create command, then syncs its reward state with
 * the server. ExecuteCommand sets a provisional next charge time before any response arrives.
 * ActionDone later replaces the next charge time, the next rewards and the use count with the
 * server's values. It also copies them onto the cave entry for the same decoration when one
 * exists.
 */
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Decoration.Commands
{
    public class CreateDecorationCommand : CreateEntityCommand
    {
        private DecorationDataProvider _decorationData;

        public CreateDecorationCommand(string name, DecorationDataProvider entity, string sound = null) : base(name,entity,sound)
        {
            _decorationData = entity;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // A provisional value, so the timer has something to show until ActionDone overwrites
            // it with the server's time.
            _decorationData.Data.next_charge_time = GalsaNia.Quatatia.Helper.EpochTime.FromDelta(60);
        }

        public override void ActionDone(Galsania.Quatatia.WebServices.DataTransfer.ExecutionBatchResult result)
        {
            base.ActionDone(result);

            CreateDecorationResult createResult = new CreateDecorationResult();
            // The batch result's data is serialized to compact JSON and populated into the result
            // object by its JSON property names.
            Converter.PopulateObject(createResult, result.data.ToString(Formatting.None), false);
            _decorationData.Data.next_charge_time = createResult.NextChargeTime;
            _decorationData.Data.next_rewards = createResult.NextRewards;
            _decorationData.Data.times_used = createResult.TimesUsed;

            var decoInCave =
                ServiceLocator.Instance.GetService<global::Quatatia.Modules.Container.IContainerManager>()
                              .DecoInCave(_decorationData);
            // When DecoInCave gives a cave copy, it receives the same three values, so both copies
            // stay in step.
            if (decoInCave != null)
            {
                decoInCave.next_charge_time = createResult.NextChargeTime;
                decoInCave.next_rewards = createResult.NextRewards;
                decoInCave.times_used = createResult.TimesUsed;
            }
        }

    }
}

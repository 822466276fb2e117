/*
 * Exchanges the remaining quarry counts of two material suppliers and reports both instance ids to
 * the server; the counts themselves are not sent.
 */
using GalsaNia.Quatatia.Modules.Commands;
using System.Collections.Generic;
using GalsaNia.Quatatia.Park.MaterialSupplier;

namespace GalsaNia.Quatatia.Park.MaterialSupplier.Commands
{
    public class SwapMaterialSupplierQuarriesCommand : AbstractCommand
    {
        private MaterialSupplierDataProvider _supplier1, _supplier2;

        public SwapMaterialSupplierQuarriesCommand(MaterialSupplierDataProvider supplier1, MaterialSupplierDataProvider supplier2)
        {
            _supplier1 = supplier1;
            _supplier2 = supplier2;
        }

        public override string CommandName
        {
            get
            {
                return "swapMaterialSupplierQuarries";
            }
        }

        protected override void ExecuteCommand()
        {
            // The temporary keeps supplier 1's count before it is overwritten; passing the same
            // provider twice leaves its count unchanged.
            var quarriesLeft = _supplier1.QuarriesLeft;
            _supplier1.QuarriesLeft = _supplier2.QuarriesLeft;
            _supplier2.QuarriesLeft = quarriesLeft;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id_a", _supplier1.Id);
            data.Add("instance_id_b", _supplier2.Id);
        }
    }
}

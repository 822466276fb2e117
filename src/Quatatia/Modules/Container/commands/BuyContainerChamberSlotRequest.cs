/*
 * Paid request that adds one slot to a deco storage chamber. The base payment request receives the
 * price and the value 1. ExecuteCommand runs the base step and then raises the chamber's MaxSlots
 * by one. AddTransferData appends the container and chamber ids to the base data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment.Requests;

namespace Quatatia.Modules.Container.commands
{
    public class BuyContainerChamberSlotRequest : BasePaymentRequest<BuyContainerChamberSlotRequest>
    {
        public override string CommandName
        {
            get { return "buyContainerChamberSlot"; }
        }

        /// <summary>
        /// Chamber whose slot count this request raises and whose ids it sends.
        /// </summary>
        private VODecoStorageChamber _chamber;

        public BuyContainerChamberSlotRequest(VODecoStorageChamber chamber, GalsaNia.Quatatia.Payment.IPrice price)
            : base(price, 1)
        {
            _chamber = chamber;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // Changes local state only; the server identifies the chamber through the ids sent in
            // AddTransferData.
            _chamber.MaxSlots++;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("container_instance_id", _chamber.ContainerInstanceId);
            data.Add("chamber_id", _chamber.Id);
        }
    }
}

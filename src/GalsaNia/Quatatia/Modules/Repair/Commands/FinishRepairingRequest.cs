/*
 * Pays to finish a repair at once. It is a payment request built with the given price and a count
 * of 1. When executed, it sets the slot's completion time to the current epoch time and adds the
 * building and slot ids to the base transfer data.
 */
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Repair.Commands
{
	public class FinishRepairingRequest:BasePaymentRequest<FinishRepairingRequest>
	{
		private IRepairSlot _repairSlot;

		public FinishRepairingRequest (IPrice price,IRepairSlot repairSlot):base(price,1)
		{
			_repairSlot = repairSlot;
		}

		protected override void OnValidatePriceSuccess ()
		{
			base.OnValidatePriceSuccess ();
		
		}

		protected override void ExecuteCommand ()
		{
			// Base payment handling runs before the completion time is set.
			base.ExecuteCommand ();

		
			_repairSlot.CompletionTime = EpochTime.NOW ();




		}


		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);
			data.Add ("building_instance_id", _repairSlot.BuildingInstanceId);
			data.Add ("repair_slot_id", _repairSlot.Id);
		}

		public override string CommandName {
			get {
				return "buyFinishRepair";
			}
		}
	}
}

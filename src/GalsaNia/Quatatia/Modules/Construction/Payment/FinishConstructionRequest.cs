/*
 * Payment request for a quantity of one that buys immediate completion of a construction site.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Construction.Park;

namespace GalsaNia.Quatatia.Modules.Construction.Payment {
	public class FinishConstructionRequest : BasePaymentRequest<FinishConstructionRequest> {
		public const string BUY_OPTION = "finish_construction";

		private ConstructionDataProvider _construction;

		public FinishConstructionRequest(IPrice price, ConstructionDataProvider construction)
			: base(price, 1u) {
			_construction = construction;
		}

		protected override void OnValidatePriceSuccess() {
			base.OnValidatePriceSuccess();
		}

		/// <summary>
		/// After the base command runs, the completion time is set to the current time and the
		/// provider marks the resources as processed.
		/// </summary>
		protected override void ExecuteCommand() {
			base.ExecuteCommand();
			_construction.Data.CompletionTime = EpochTime.NOW();
			_construction.SetResourcesProcessed();
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			base.AddTransferData(data);
			// The site is identified in the transferred data by its data provider Id.
			data.Add("instance_id", _construction.Id);
		}

		public override string CommandName {
			get { return "buyFinishConstruction"; }
		}
	}
}

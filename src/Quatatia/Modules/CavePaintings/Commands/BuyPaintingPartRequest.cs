/*
 * Payment request that buys one painting part (quantity 1) at the given price, then hands that
 * part to the paintings manager.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace Quatatia.Modules.CavePaintings.Commands
{
	public class BuyPaintingPartRequest : BasePaymentRequest <BuyPaintingPartRequest>
	{
		private string _partId;

		public BuyPaintingPartRequest (string partId, IPrice price) : base (price,1)
		{
			_partId = partId;

		}

		public override string CommandName {
			get {
				return ("buyPaintingPart");
			}
		}

		protected override void ExecuteCommand ()
		{
			// Base payment handling runs before the part is added.
			base.ExecuteCommand ();			

			ServiceLocator.Instance.GetService<IPaintingsManager>().AddPaintingPartToPainting(_partId);
		}

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			base.AddTransferData (data);

			// The chamber id is taken from the manager when the data is sent, not captured in the
			// constructor.
			data.Add ("container_instance_id", ServiceLocator.Instance.GetService<IPaintingsManager> ().PaintingsChamber.ContainerInstanceId);			
			data.Add ("part_id", _partId);
		}
	}
}

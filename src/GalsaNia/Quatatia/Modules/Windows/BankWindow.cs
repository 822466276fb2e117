/*
 * Shows purchasable items. OnAwake fetches the PaymentManager, and Init then hands that manager's
 * view data to SelectionView, so OnAwake must run before Init.
 */
using Alvario.Stonies.Payment;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Windows
{
	public class BankWindow : BaseWindow
	{
		public PaymentItemSelectionView SelectionView;

		private PaymentManager _paymentManager;


		public override void OnAwake ()
		{
			base.OnAwake ();
			_paymentManager = ServiceLocator.Instance.GetService<PaymentManager>();
		}


		protected override void registerServices()
		{
			base.registerServices();
		}


		protected override void Init ()
		{
			base.Init ();
			AddItems ();
		}


		private void AddItems()
		{
			var data = _paymentManager.GetPaymentViewData();
			SelectionView.Refresh( data );
		}
	}
}

/*
 * A NotificationButton that shows a price. Register writes the amount into the first child Text
 * and switches on the child Image whose sprite matches the currency. A click passes the
 * notification and the price to its own handler.
 */
using GalsaNia.Quatatia.Payment;

using System.Linq;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications
{
	using UnityEngine;

	public class PriceNotificationButton : NotificationButton
	{

		public delegate void PriceNotificationDelegate(INotification notification, IPrice price);

		private IPrice _price;

		private PriceNotificationDelegate _onClick;

		/// <summary>
		/// The base gets no handler because OnClickHandler is overridden to call the price handler
		/// instead.
		/// </summary>
		public PriceNotificationButton(IPrice price, PriceNotificationDelegate handler = null) : base(string.Empty, null)
		{
			_price = price;
			_onClick = handler;
		}

		public override void Register(Button button)
		{
			base.Register(button);

			var text = button.gameObject.GetComponentInChildren<Text>();

			if (text != null)
			{
				text.text = _price.Amount + string.Empty;
			}

			// Inactive images are included, since the currency icon to be switched on may be
			// hidden.
			var images = button.gameObject.GetComponentsInChildren<Image>(true);

			if (images.Count() == 0)
			{
				return;
			}

			var currency = string.Empty;

			switch (_price.Currency)
			{
				case Currency.Default:
					currency = "icon_money";
					break;
				case Currency.Premium:
					currency = "icon_diamond";
					break;
			}

			// For example, a Premium price switches on the first image whose sprite is named
			// icon_diamond.
			var item = images.ToList().FirstOrDefault(x => x.sprite.name == currency);

			if (item != null)
			{
				item.gameObject.SetActive(true);
			}
		}

		protected override void OnClickHandler()
		{	
			if (_onClick != null)
			{
				_onClick(Notification, _price);
			}
		}
	}
}

/*
 * A popup where holding the plus or minus button changes the user's chosen count by one on each
 * timer tick. ProcessData fills the texts and the icon and hands the ProductUserCount to
 * ProductQuantity, which applies each update.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;

namespace GalsaNia.Quatatia.Modules.Items.Products.Notifications
{
	public class SelectProductCountNotification : AbstractNotification<SelectProductCountNotificationData>
	{
		public Image Icon;
		public Text Title;
		public Text Content;

		public ProductQuantity ProductQuantity;

		const float INCREASE_BASE_SPEED = 0.35f;
		const float INCREASE_SPEED_ACCELERATION = 0.04f;

		bool _increase;

		protected override void ProcessData (SelectProductCountNotificationData data)
		{
			Title.text = data.Title;
			Content.text = data.Content;
			Icon.sprite = IconUtils.GetIcon (data.Icon);

			ProductQuantity.ProductCount = data.ProductCount;
		}

		protected override void OnTimerTick ()
		{
			base.OnTimerTick ();

			// Each tick shortens the interval by 0.04 s while it is above 0.04 s, so holding a
			// button speeds up. Example: 0.35, 0.31, and so on down to 0.07, then 0.03, after
			// which it stops shrinking.
			if (_timerInterval > INCREASE_SPEED_ACCELERATION) {
				_timerInterval -= INCREASE_SPEED_ACCELERATION;
			}

			if (_increase) {
				Increase();
			} else {
				Decrease();
			}
		}

		public void OnStartIncreasing(){
			_increase = true;
			// Every start passes the base 0.35 s interval to StartTimer. The direction is set
			// first, because OnTimerTick reads _increase.
			StartTimer (INCREASE_BASE_SPEED);
		}

		public void OnStopIncreasing(){
			StopTimer();
		}

		public void OnStartDecreasing(){
			_increase = false;
			StartTimer (INCREASE_BASE_SPEED);
		}

		public void OnStopDecreasing(){
			StopTimer();
		}

		public void Increase(){
			ProductQuantity.UpdateUserCount (ProductQuantity.ProductCount.UserCount + 1);
		}

		public void Decrease(){
			ProductQuantity.UpdateUserCount (ProductQuantity.ProductCount.UserCount - 1);
		}
	}
}

/*
 * Rating popup view: five star buttons, a submit button and a "don't show again" toggle.
 * ProcessData fetches the RatingManager, fills the localized labels and disables the button until
 * a star is chosen. Each star handler calls SetRating, and OnOkay passes the chosen value to Rate.
 * OnClose stores the opt-out only when the toggle is on.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingNotification : AbstractNotification<RatingNotificationData>
	{
		public Toggle Toggle;
		public Text TitleLabel;
		public Text TextLabel;
		public Text ToggleLabel;
		public Text ButtonlLabel;
		public GameObject[] StarSprites;
		public Button Button;
		public Sprite ActiveImage;
		public Sprite InavtiveImage;

		private int ratingValue;
		/// <summary>
		/// Resolved in ProcessData, so OnClose and OnOkay rely on ProcessData having run first.
		/// </summary>
		private RatingManager ratingManager;
		
		public void OnClose()
		{
			if (Toggle.isOn)
			{
				ratingManager.DontShowAgain ();
			}
			
			Close ();
			Manager.CloseCurrentPopup ();
		}

		public void OnOkay()
		{
			ratingManager.Rate(ratingValue);
			
			Close ();
			Manager.CloseCurrentPopup ();
		}

		public void RateOne()
		{
			SetRating(1);
		}

		public void RateTwo()
		{
			SetRating(2);
		}

		public void RateThree()
		{
			SetRating(3);
		}
		
		public void RateFour()
		{
			SetRating(4);
		}
		
		public void RateFive()
		{
			SetRating(5);
		}


		private void SetRating(int rating)
		{
			ratingValue = rating;
			
			for (var i = 0; i < 5; i++)
			{
				// Stars at index below the rating use the active image, so a rating of 3 lights
				// indices 0 to 2 and dims 3 and 4.
				StarSprites[i].GetComponent<Image>().sprite = (i <= rating - 1) ? ActiveImage : InavtiveImage;
			}

			// The submit button is enabled only after the first star is picked, so Rate never gets
			// 0 from this popup.
			Button.interactable = true;
		}

		protected override void ProcessData(RatingNotificationData data)
		{
			ratingManager = ServiceLocator.Instance.GetService<RatingManager>();
			TitleLabel.text = Loca.Get ("label_ratingtitle");
			TextLabel.text = Loca.Get ("label_ratingtext2");
			ToggleLabel.text = Loca.Get ("label_ratingtoggle");
			ButtonlLabel.text = Loca.Get ("button_rating");
			Button.interactable = false;
		}
	}
}

/*
 * Fills the challenge announcement popup with a localized title and news text keyed by the
 * template id.
 */
using Alvario.Stonies.Modules.TimeChallenge.ui;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;

namespace  Alvario.Stonies.Modules.TimeChallenge.ui
{
	public class CollectChallengeNewsNotification : AbstractNotification<CollectChallengeNotificationData>
	{
		public Text TxtTitle;
		public Text TxtContent;
		public Image ImgEventImage;

        public CollectChallengeNewsNotification()
		{

		}

		protected override void ProcessData(CollectChallengeNotificationData data)
		{
			base.ProcessData(data);
			TxtTitle.text= Loca.Get("popup"+"_"+data.Template.Id+"_"+"title");
			TxtContent.text=Loca.Get("popup"+"_"+data.Template.Id+"_"+"news_content");
			// The image is looked up by path. For a template id "x", that path is
			// "TimeChallenge/x_news_image".
			ImgEventImage.sprite=IconUtils.GetIcon("TimeChallenge/"+data.Template.Id+"_news_image");
		}
	}
}

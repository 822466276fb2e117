/*
 * News popup announcing a produce challenge. Title, news text and event image are all looked up
 * from names built on the template id; template id 5 yields popup_5_title, popup_5_news_content
 * and the icon TimeChallenge/5_news_image.
 */
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.TimeChallenge.ui
{
    public class ProduceChallengeNewsNotification : AbstractNotification<ProduceChallengeNotificationData>
    {

        public Text TxtTitle;
        public Text TxtContent;
        public Image ImgEventImage;

        protected override void ProcessData(ProduceChallengeNotificationData data)
        {
            base.ProcessData(data);
            TxtTitle.text = Loca.Get("popup_"+data.Template.Id + "_title");
            TxtContent.text = Loca.Get("popup_"+data.Template.Id + "_news_content");
            ImgEventImage.sprite = IconUtils.GetIcon("TimeChallenge/"+data.Template.Id + "_news_image");
        }
    }
}

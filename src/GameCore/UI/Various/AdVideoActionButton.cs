/*
 * Action button for ad videos that shows a watched/max counter and removes itself once no videos
 * are left.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Quatatia.Alvario.Ads;
using Alvario.Stonies.UI;
using Object = UnityEngine.Object;

namespace GameCore.UI.Various
{
	public class AdVideoActionButton : DataButton<UserAdInfos>
	{
		public Text TxtCounter;
		
		protected override int Priority
		{
			get { return 0; }
		}

		public override event Action<ActionButton> OnDestroy;

		public override void Click()
		{
			// The click only forwards the ad data when a handler is attached.
			if (OnClick != null)
			{
				OnClick(this.Data);
			}
		}

		public override void SetData(UserAdInfos data, IMessageBus messageBus)
		{
			base.SetData(data, messageBus);

			// Each watched-video event either updates the counter or, when zero or fewer videos
			// are left, raises OnDestroy so the owning list drops the button and then destroys its
			// object.
			data.EventWatchedVideo += videosLeft =>
			{
				if (videosLeft <= 0)
				{
					if (OnDestroy != null)
					{
						OnDestroy(this);
					}

					Destroy(gameObject);
					return;
				}

				// With MaxVideos 5 and 3 videos left, the counter reads "2/5".
				TxtCounter.text = (data.MaxVideos - videosLeft).ToString() + '/' + data.MaxVideos;
			};

			TxtCounter.text = (data.MaxVideos - data.VideosLeft).ToString() + '/' + data.MaxVideos;
		}
		public override event Action<UserAdInfos> OnClick;
	}
}

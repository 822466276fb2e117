/*
 * Runs rewarded video ads and the button that offers them. On user login the watch history and
 * game constants are captured. A coroutine then waits for the constants, checks the minimum level
 * and the daily allowance, and publishes AddAdVideoButtonMessage with a click callback. A click
 * either asks the player to opt in first or shows the ad directly, and the show coroutine polls
 * the ad service and falls back to a popup. A finished video is recorded, reported to the button
 * data and rewarded through ReceiveAdVideoRewardsCommand, whose transfer data carries a timestamp
 * and a hash of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.Advertisements;
using Alvario;

namespace Quatatia.Alvario.Ads
{
	/// <summary>
	/// Asks a listener to add the video button, passing the click handler to call and the
	/// UserAdInfos whose event reports watched videos.
	/// </summary>
	public class AddAdVideoButtonMessage : MessageBase
	{
		public readonly Action<UserAdInfos> OnClick;
		public readonly UserAdInfos Data;

		public AddAdVideoButtonMessage (object sender, Action<UserAdInfos> onClick, UserAdInfos data) : base (sender)
		{
			OnClick = onClick;
			Data = data;
		}
	}

    public class AdManager : InitializableService, IAdsManager
    {

        private IUserManager _userManager;
        private IGameConstants _gameConstants;
        private UserAdInfos _userAdInfos;

        private float _timer;
        /// <summary>
        /// UTC times of watched videos; only those from the last 24 hours count against the daily
        /// limit.
        /// </summary>
        List<DateTime> _videosWatchedTimes;


        public AdManager(IMessageBus messageBus)
            : base (messageBus)
        {
            // Subscribed in the constructor, so the login message is handled whether or not this
            // service has initialized yet.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserLogin);
        }


        public override int PriorityNum
        {
            get { return 3; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Late; }
        }


        protected override void InitializeSelf()
        {
            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
            IsInitializedSelf = true;
            Advertisement.Initialize ("UNITY_ADS_GAME_ID");
        }

        private void OnUserLogin(UserDataReceivedMessage msg)
        {
            _videosWatchedTimes = msg.UserData.WatchedVideos;

            // User data without a watch history starts with an empty list, so counting and adding
            // still work.
            if (_videosWatchedTimes == null)
                _videosWatchedTimes = new List<DateTime>();

            _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();

            Bootstrap.Instance.StartCoroutine(AddVideoAdButtonCoroutine(msg));
        }

        private void OnClickVideoButton(UserAdInfos data)
        {
            // The opt-in flag defaults to "false" when unset. The handler is removed before it is
            // added, so repeated clicks leave one subscription and ShowVideoAd runs once per
            // activation.
            if (PlayerPrefs.GetString("Alvario.VideoAdsActivated", "false") == "false")
            {
                GameObject.Instantiate(Resources.Load<GameObject>("AlvarioVideoAdNotification/AlvarioVideoAdNotification"));
                AlvarioVideoAdHandler.Instance.Activated -= ShowVideoAd;
                AlvarioVideoAdHandler.Instance.Activated += ShowVideoAd;
            }
            else
            {
                ShowVideoAd();
            }
        }

        protected override void DeInitializeSelf()
        {
            if (AlvarioVideoAdHandler.Instance != null)
            {
                AlvarioVideoAdHandler.Instance.Activated -= ShowVideoAd;
            }
        }

        public void ShowVideoAd()
        {
            _timer = 0;
            Bootstrap.Instance.StartCoroutine(ShowVideoAdCoroutine());
        }

        private void HandleShowResult (ShowResult result)
        {
            switch (result)
            {
                // The time is recorded before GetVideosLeft, so the reported count already
                // excludes this video; e.g. a daily limit of 5 with one earlier video reports 3.
                case ShowResult.Finished:
                    _videosWatchedTimes.Add(DateTime.UtcNow);
                    _userAdInfos.WatchVideo(GetVideosLeft());
	                var cmd = new ReceiveAdVideoRewardsCommand ();
	                cmd.Execute ();
                    break;
                case ShowResult.Skipped:
                    // Do not reward the player
                    break;
                case ShowResult.Failed:
                    // Do not reward the player
                    break;
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }
        }

        private IEnumerator ShowVideoAdCoroutine()
        {
            // Polls every half second, and the timer is checked before it grows. After waits at 0,
            // 0.5, ... 3.0 it reaches 3.5, so the popup appears about 3.5 seconds after the call.
            while (!Advertisement.isInitialized || !Advertisement.IsReady())
            {
                if (_timer > 3)
                {
                    _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification),
                                                                                   new NotificationButton[]
                                                                                   {
                                                                                                new NotificationButton(
                                                                                                   Loca.Get("alert_button_ok"),
                                                                                                   null)
                                                                                   }, new StandardNotificationData()
                                                                                   {
                                                                                       Content = Loca.Get("popup_video_ads_not_available_desc"),
                                                                                       Title = Loca.Get("popup_video_ads_not_available_title"),
                                                                                   })));
                    yield break;
                }
                _timer += .5f;
                yield return new WaitForSeconds(.5f);
            }
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            Advertisement.Show ("rewardedVideo", options);
        }

        private IEnumerator AddVideoAdButtonCoroutine(UserDataReceivedMessage msg)
        {
            // GetNumber would throw until the constants table has arrived, so the coroutine waits
            // frame by frame.
            while (!_gameConstants.IsInitialized)
            {
                yield return new WaitForEndOfFrame();
            }
            // Players below the configured level get no button at all, and so do players who have
            // already used up the current allowance.
            if (msg.UserData.EvoLevel < _gameConstants.GetNumber("videoads_min_evolevel"))
                yield break;
            if (GetVideosLeft() > 0)
            {
                _userAdInfos = new UserAdInfos()
                {
                    VideosLeft = GetVideosLeft(),
                    MaxVideos = (int)_gameConstants.GetNumber("videoads_daily")
                };

	            _bus.Publish (new AddAdVideoButtonMessage (this, OnClickVideoButton, _userAdInfos));
            }
        }

        public int GetVideosLeft()
        {
            if (_videosWatchedTimes == null)
                return 0;
            DateTime now = DateTime.UtcNow;
            // This is a rolling 24-hour window, not a calendar day: with a limit of 5, two videos
            // in the last 24 hours and one 30 hours ago, 3 are left.
            return (int)_gameConstants.GetNumber("videoads_daily") - _videosWatchedTimes.Count(t => t > now.AddHours(-24));
        }
    }

    /// <summary>
    /// Command sent when a rewarded video finishes; it grants the configured number of premium
    /// shard products locally and shows them.
    /// </summary>
    internal class ReceiveAdVideoRewardsCommand : AbstractCommand
    {

	    public ReceiveAdVideoRewardsCommand ()
	    {
		    _batchType = BatchType.Instant;
	    }

	    public override string CommandName
	    {
		    get { return "receiveVideoRewards"; }
	    }

	    protected override void ExecuteCommand ()
	    {
		    IRewardManager rewardManager = ServiceLocator.Instance.GetService<IRewardManager>();
		    IGameConstants gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
		    
		    List<VOReward> rewards = new List<VOReward>{
			    new VOReward{Type = RewardType.Product, Params = new Dictionary<string, string>{
				    { "product_id", "product_premium_shard"},
				    { "amount", gameConstants.GetNumber("videoads_premium_shards").ToString(CultureInfo.InvariantCulture) }}}
		    };
		    rewardManager.GrantRewards(rewards);
		    rewardManager.ShowRewards(rewards, null);
	    }

	    protected override void AddTransferData (Dictionary<string, object> data)
	    {
		    // The Unix timestamp is sent alongside an MD5 hash of that same timestamp joined with
		    // a fixed string, so the two values in one request always belong together.
		    long time = DateUtils.ToUnixTime(DateTime.UtcNow);
		    data.Add ("video_hash", MD5Helper.CalculateHash(time + "VIDEO_REWARD_SECRET"));
		    data.Add ("timestamp", time);
	    }
    }

    /// <summary>
    /// Shared between the ad manager and the button listener. MaxVideos and VideosLeft are the
    /// values at button creation, and later counts arrive only through EventWatchedVideo, because
    /// WatchVideo does not update VideosLeft.
    /// </summary>
    public class UserAdInfos
    {
        public int MaxVideos;
        public int VideosLeft;

        public event Action<int> EventWatchedVideo;

        public void WatchVideo(int videosLeft)
        {
            if (EventWatchedVideo != null)
                EventWatchedVideo(videosLeft);
        }
    }
}

/*
 * Decides when to ask the player for a rating and what to open after they answer. Once constructed
 * it listens for a new epoch and for a finished story task. It calls Show after the "c_02_agri"
 * task or an epoch above "rating_min_epoch". Show publishes the rating popup unless a stored
 * player pref says not to. Rate and DontShowAgain both set that pref, so each path out of the
 * popup can stop later prompts.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingManager : InitializableService
	{
		/// <summary>
		/// The key under which to save the rating state in player prefs
		/// </summary>
		private const string PlayerPrefsKey = "Stonies_Rating_hide";
		
		IMessageBus _messageBus;
		
		public RatingManager (IMessageBus messageBus) : base (messageBus)
		{
			_messageBus = messageBus;
			_messageBus.Subscribe<NewEpochReachedMessage>(OnLevelUp);
			_messageBus.Subscribe<StoryTaskDoneMessage>(OnStoryTaskDone);
		}

		void OnLevelUp(NewEpochReachedMessage msg)
		{
			// With no such constant it never prompts on level up, and for example with a minimum
			// of 3, epoch 3 is skipped and epoch 4 prompts.
			if (!Const.Has("rating_min_epoch") || msg.EpochLevel <= Const.Get("rating_min_epoch")) {
				return;
			}
			
			Show();
		}

		void OnStoryTaskDone (StoryTaskDoneMessage msg)
		{
			if (msg.Task.Id == "c_02_agri") {
				Show();
			}
		}
		
		public override int PriorityNum
		{
			get { return 4; }
		}

		protected override void InitializeSelf ()
		{
			this.IsInitializedSelf = true;
		}
		
		protected override void DeInitializeSelf ()
		{
		}

		public void Rate(int rating = 0)
		{
			// Rating at all sets the stop flag before any page is opened.
			DontShowAgain();
			
			// Four or five stars open the store page, and one to three or the default of 0 open
			// the feedback address from Bootstrap.
			if (rating > 3) {
				Application.OpenURL ("market://details?id=com.alvario.stonies");
			}
			else {
				Application.OpenURL (global::Bootstrap.Instance.FeedbackUrl);
			}
		}

		public void DontShowAgain()
		{
			PlayerPrefs.SetInt(PlayerPrefsKey, 1);
		}
		
		public void Show()
		{
			// The popup is published only when the key is missing or holds anything other than 1.
			if (!PlayerPrefs.HasKey (PlayerPrefsKey) || PlayerPrefs.GetInt (PlayerPrefsKey) != 1) {
				ServiceLocator.Instance.GetService<IMessageBus> ().Publish (new ShowPopupMessage (this, new NotificationConfig (typeof(RatingNotification), new NotificationButton[] {}, new RatingNotificationData ())));
			}
		}
	}
}

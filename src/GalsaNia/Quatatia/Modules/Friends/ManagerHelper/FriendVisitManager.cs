/*
 * Runs visits to a friend's park and settles friend points. VisitFriend creates a FriendParkVisit,
 * wires its return and job-done events and executes it, and only the latest visit is tracked.
 * Finishing all jobs shows a star popup whose OK sends the visit back. On return, the jobs are
 * reported to the service or the collected points are fetched, and then the visit is unwired.
 * Friend news and jobDone completions run fetch commands for collected and received points.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Helper;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
	public class FriendVisitManager : IFriendVisitManager
	{
		public const string FRIEND_POINT_PRODUCT = "product_friend_point";

		private FriendsService _service;
		private IMessageBus _bus;
		private IFriendsManager _manager;
		private IInstanceManager _instanceManager;
		private FriendParkVisit _friendVisit;

		public FriendVisitManager(FriendsService service,
			IMessageBus bus,
			IFriendsManager manager,
			IInstanceManager instanceManager)
		{
			_service = service;
			_bus = bus;
			_manager = manager;
			_instanceManager = instanceManager;
		}

		public void VisitFriend(IFriend friend, bool viewOnly = false)
		{
			// This replaces any tracked visit. GetVisitingFriend returns it until FriendLeft
			// clears it on return.
			_friendVisit = new FriendParkVisit(friend, _bus, _instanceManager, viewOnly);
			_friendVisit.OnReturn -= OnFriendVisitReturn;
			_friendVisit.OnReturn += OnFriendVisitReturn;
			_friendVisit.OnJobDone -= OnFriendJobDone;
			_friendVisit.OnJobDone += OnFriendJobDone;
			_friendVisit.Execute();
		}

		public IFriendsUiSubject GetVisitingFriend()
		{
			return _friendVisit;
		}

		public void Initialize()
		{
			// Removing before adding keeps a single subscription if Initialize runs more than
			// once.
			_service.jobDone.OnComplete -= jobDone_OnComplete;
			_service.jobDone.OnComplete += jobDone_OnComplete;
		}

		public void DeInitialize()
		{
			_service.jobDone.OnComplete -= jobDone_OnComplete;
		}

		/// <summary>
		/// Clears the tracked visit, so GetVisitingFriend returns null afterwards and
		/// OnReturnToParkClick does nothing.
		/// </summary>
		private void FriendLeft()
		{
			if (_friendVisit != null)
			{
				_friendVisit.OnReturn -= OnFriendVisitReturn;
				_friendVisit.OnJobDone -= OnFriendJobDone;
				_friendVisit = null;
			}
		}

		public void FriendNewsReceived(GetFriendNewsResponse result)
		{
			if (result.Points == null)
			{
				return;
			}

			// Only Received points add to the popup total. For example, entries with Received 2
			// and 3 show 5. Collected points are fetched but not counted, and null entries are
			// skipped.
			int amount = 0;
			foreach (var x in result.Points)
			{
				if (x == null)
				{
					continue;
				}

				if (x.Collected > 0)
				{
					FetchCollectedPoints(x.InviteId, x.Collected);
				}
				if (x.Received > 0)
				{
					FetchReceivedPoints(x.InviteId, x.Received);
					amount += x.Received;
				}
			}

			if (amount > 0)
			{
				_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("friends_helped_popup_content", new string[] { "amount", amount.ToString() }), Loca.Get("friends_helped_popup_title"), string.Empty));
			}
		}

		private void FetchCollectedPoints(MongoId inviteId, int amount)
		{
			FetchCollectedPointsCommand cmd = new FetchCollectedPointsCommand(inviteId, amount);
			cmd.Execute();
		}

		private void FetchReceivedPoints(MongoId inviteId, int amount)
		{
			FetchReceivedPointsCommand cmd = new FetchReceivedPointsCommand(inviteId, amount);
			cmd.Execute();
		}

		private void OnFriendVisitReturn(IFriendsUiSubject subject)
		{
			// Did we do a job for that friend
			if (subject.JobsDone == subject.TotalJobs && !subject.ViewOnly)
			{
				if (subject.JobsDonePayed)
				{
					FetchCollectedPoints(subject.Friend.InviteId, subject.TotalJobs);
				}
				else
				{

					_service.JobDone(subject.Friend.InviteId, subject.JobsDone);
					
					// Stamps the current epoch time as JobDoneDate on the first relation entry
					// whose UserId is not the friend's Id. First throws if there is no such entry.
					if (!subject.Friend.Relation.HelpedFriend(subject.Friend.Id))
					{
						 var r= subject.Friend.Relation.Friends.First((x) => x.UserId != subject.Friend.Id);
						 r.JobDoneDate = EpochTime.NOW();
					}
				}
			}

			// Runs on every return, whether or not points were settled.
			FriendLeft();
		}

		private void OnFriendJobDone(IFriendsUiSubject subject)
		{
			// The popup appears only when the last job completes.
			if (subject.JobsDone == subject.TotalJobs)
			{
				ShowStarReceivedPopup(subject);
			}
		}

		private void jobDone_OnComplete(JobDoneResult result)
		{
			//we don't known when the awards are given, so we fetch the correct ammount of points when the call returns
			if (result.InviteId != null)
			{
				FetchCollectedPoints(result.InviteId, result.GrantedPoints);
			}
		}

		private void ShowStarReceivedPopup(IFriendsUiSubject subject)
		{
			NotificationConfig notificationConfig =
				new NotificationConfig(typeof(HelpedFriendNotification),
					new NotificationButton[] {
					new NotificationButton(Loca.Get("alert_button_ok"), OnReturnToParkClick)
					},
					new HelpedFriendNotificationData()
					{
						Title = Loca.Get("popup_star_received_title"),
						Content = Loca.Get("popup_star_received_content", new string[] { "user", subject.Friend.Name, "amount", (subject.JobsDone + subject.Friend.FriendLevel).ToString() }),
						Icon = "products/icon_product_friend_point",
						ShowInForeignPark = true
					});

			_bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		private void OnReturnToParkClick(INotification not)
		{
			if (_friendVisit != null)
			{
				_friendVisit.GoBack(true);
			}
		}
	}
}

/*
 * Polls the backend for notifications on each simulation tick through UserService and routes each
 * new one by Type. 0xB7 becomes a cross-promotion popup at once, 0xB5 and 0xB6 become pages of one
 * newsletter group, and other types go to handlers from AddNotificationHandler, whose popups are
 * published highest priority first. Ids are kept in _knownIDs, so a notification is handled only
 * the first time it appears. The newsfeed opens only after the loading screen is hidden and no
 * popup is open or queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using Alvario.Modules.Core;
using Alvario.Modules.NewsLetter;
using Alvario.Modules.NewsLetter.Model;
using Alvario.Stonies.Tracking.CrossPromotion;

namespace GalsaNia.Quatatia.Modules.Notifications {
	

	public class BackendNotificationManager : InitializableService, IBackendNotificationManager {
		/// <summary>
		/// Only ever appended to; membership uses MongoId.Equals, so ids match by their string
		/// value.
		/// </summary>
		readonly List<MongoId> _knownIDs;
	    private readonly UserService _userService;
		/// <summary>
		/// Created on first use; SetNotificationFetched_OnComplete invokes each entry and then
		/// removes it.
		/// </summary>
		Dictionary<MongoId, NotificationFetchedHandler> _fetchedHandlers;
		/// <summary>
		/// Created on first registration; maps a notification Type to the function that turns that
		/// notification into popup config.
		/// </summary>
		Dictionary<int, BackendNotificationHandler> _handlers;

	    /// <summary>
	    /// Set by the hide message and never reset, so AddStandartNews can open the newsfeed at
	    /// once when news arrives later.
	    /// </summary>
	    private bool _loadingScreenIsHidden = false;
	    /// <summary>
	    /// Marks news pages waiting to be shown; cleared after the newsfeed opening has been
	    /// scheduled.
	    /// </summary>
	    private bool _newsForNewsLetter = false;

		public override InitPriority Priority
		{
            get { return InitPriority.Immediate; }
		}

		public override int PriorityNum { get { return 7; }}

		public BackendNotificationManager(IMessageBus messageBus, UserService userService)
            : base(messageBus)
		{
            // Subscribed in the constructor, so polling can start before InitializeSelf attaches
            // getNotifications_OnComplete.
            messageBus.Subscribe<SimTickMessage>(OnSimulationTick);
		    _userService = userService;

		    _knownIDs = new List<MongoId>();
		}

		public void RefreshNotifications()
        {
            _userService.GetNotifications();
		}

		public void SetNotificationFetched(MongoId id) {
            SetNotificationFetched(id, null);
		}

        public void SetNotificationFetched(MongoId id, Dictionary<string, object> param)
        {
            _userService.SetNotificationFetched(id, param);
        }

		public void SetNotificationFetched(MongoId id, Dictionary<string, object> param, NotificationFetchedHandler onFetched)
		{
			if (_fetchedHandlers == null) {
				_fetchedHandlers = new Dictionary<MongoId, NotificationFetchedHandler>();
			}

			_userService.SetNotificationFetched(id, param);
			// Dictionary.Add throws ArgumentException if a handler for an equal id is still
			// pending, and by then the service call has already been made.
			_fetchedHandlers.Add(id, onFetched);
		}

		public void AddNotificationHandler(int type, BackendNotificationHandler handler) {
			if (_handlers == null) {
				_handlers = new Dictionary<int, BackendNotificationHandler>();
			}

			// Indexer assignment, so registering the same type again replaces the earlier handler.
			_handlers[type] = handler;
		}

		/// <summary>
		/// Ids with no pending handler are ignored; a handler runs at most once because it is
		/// removed right after the call.
		/// </summary>
		public void SetNotificationFetched_OnComplete(MongoId result) {
			if (_fetchedHandlers != null && _fetchedHandlers.ContainsKey(result)) {
				_fetchedHandlers[result]();
				_fetchedHandlers.Remove(result);
			}
		}

        protected override void InitializeSelf()
        {
            InitNotificationHandler();

            _userService.OnGetNotificationsComplete += getNotifications_OnComplete;

            _bus.Subscribe<OnHideLoadingScreenMessage>(OnLoadingScreenWasHidden);     
            ModuleManager.GetModule<INewsLetterModule>().UserClickHandler += UserClickNewsLetterPopup;

			IsInitializedSelf = true;
        }

        private void UserClickNewsLetterPopup(object sender, NewsEntityEventArgs newsEntityEventArgs)
        {
            // Only closed-popup event args carry fetched entities; any other args are ignored.
            NewsEntityClosedPopUpEventArgs fetchedEntity = newsEntityEventArgs as NewsEntityClosedPopUpEventArgs;
            if (fetchedEntity == null) return;
            NewsEntityClosedPopUpEventArgs fetchedEntityData = fetchedEntity;
            foreach (INewsEntityData fetched in fetchedEntityData.FetchedData)
            {
                if (fetched is INewsGroupData) continue;
                // The cast uses as, so an id that is not a MongoId reaches SetNotificationFetched
                // as null.
                SetNotificationFetched(fetched.Id as MongoId);
            }
        }

        private void OnLoadingScreenWasHidden(OnHideLoadingScreenMessage onHideLoadingScreenMessage)
        {
            _loadingScreenIsHidden = true;
            // Also called with null from AddStandartNews; with no news pending, it only records
            // that the loading screen is gone.
            if (!_newsForNewsLetter) return;
            var newsLetter = ModuleManager.GetModule<INewsLetterModule>();
            // Opening the newsfeed waits until PopupManager has nothing queued and nothing open.
            Bootstrap.Instance.WaitUntil((newsLetter.OpenNewsfeed), () => !PopupManager.Instance.HasNext() && !PopupManager.Instance.HasOpenPopup());
            _newsForNewsLetter = false;
        }

        protected override void DeInitializeSelf()
        {
        }

        private void OnSimulationTick(SimTickMessage message)
        {
            RefreshNotifications();
        }

		private void getNotifications_OnComplete(GetNotificationsResponse result) {
            Logger.Log("notifications received - Waiting for player to start game", LogLevel.Info);
		    ICollection<INewsPageData> newsPageData = new List<INewsPageData>();
		    List<ShowPopupMessage> notifications = new List<ShowPopupMessage>();
			foreach (VOBackendNotification notification in result) {
				// An id seen in any earlier response, or earlier in this one, is skipped entirely.
				bool alreadyExists = _knownIDs.Contains(notification.Id);

				if (!alreadyExists) {
					_knownIDs.Add(notification.Id);
				    switch (notification.Type)
				    {
				        case 0xB7:
				            AddCrossPromotionNotification(notification);
				            break;
				        case 0xB5:
				        case 0xB6:
                            NewsPage page = new NewsPage()
				            {
				                AlreadyFetched = false,
				                Descriptions = new List<string>(){notification.Params["body"].ToString()},
                                Titles = new List<string>(){notification.Params["title"].ToString()},
				                EndTime = DateTime.Now,
				                FetchAfterReading = true,
				                Id = notification.Id,
                                Images = new List<string>(){string.Format("{0}/assets/{1}", WWWResourceLoader.CdnUrl, notification.Params["background"])},
				                LayoutGroup = "Layout_News",
				                Links = null,
				                Priority = 1
				            };
				            // A missing key reads as null through the JObject indexer, which
				            // leaves Links null.
				            if (notification.Params["advert_linktarget"] != null)
				            {
				                page.Links = new List<string>();
				                page.Links.Add(notification.Params["advert_linktarget"].ToString());
				            }

                            newsPageData.Add(page);
				            _newsForNewsLetter = true;
				            break;
				        default:
				            // A type with no registered handler is recorded as known but never
				            // shown.
				            if (_handlers != null && _handlers.Keys.Contains(notification.Type)) {
				                Logger.Log(string.Format("notificationtype: {0}", notification.Type), LogLevel.Info);
                                notifications.Add(new ShowPopupMessage(this, _handlers[notification.Type](notification)));
				                Logger.Log("success", LogLevel.Info);
				            }
				            break;
				    }
				}
			}
			// All 0xB5 and 0xB6 pages from this response go into a single group.
			if (_newsForNewsLetter) AddStandartNews(newsPageData);
		    // Sorts by Data.Priority in descending order, so priorities 1, 5 and 3 publish as 5,
		    // 3, 1; List.Sort is unstable, so equal priorities have no fixed order.
		    notifications.Sort(SortByPriority);
		    foreach (ShowPopupMessage msg in notifications)
		    {
                _bus.Publish(msg);
		    }
		}

        private void AddCrossPromotionNotification(VOBackendNotification notification)
        {
            // If any of the four required params is missing, the notification is marked fetched
            // and an error is logged instead of showing a popup.
            if (notification.Params["title"] == null || notification.Params["advert_background"] == null || notification.Params["advert_linktarget"] == null || notification.Params["advert_bgcolor"] == null)
            {
                SetNotificationFetched(notification.Id);
                ServiceLocator.Instance.GetService<ErrorLoggerService>().ThrowException(LogType.Error, "Advert has no title, background or link!");
                return;
            }
            CrossPromotionNotificationData data = new CrossPromotionNotificationData()
            {
                ImageUrl = string.Format("{0}/assets/{1}", WWWResourceLoader.CdnUrl, notification.Params["advert_background"]),
                Link = notification.Params["advert_linktarget"].ToString(),
                ColorValue = notification.Params["advert_bgcolor"].ToString(),
                Title = notification.Params["title"].ToString(),
                Id = notification.Id
            };

            // Published at once, outside the priority-sorted list built in
            // getNotifications_OnComplete.
            NotificationConfig config = new NotificationConfig(typeof(CrossPromotionNotification), new NotificationButton[0], data);

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        private void AddStandartNews(ICollection<INewsPageData> pages)
        {
            var newsLetter = ModuleManager.GetModule<INewsLetterModule>();
            
            newsLetter.AddNews(new NewsGroupData(){
                AlreadyFetched = false,
                CategoryId = 1,
                EndTime = DateTime.Now,
                StartTime = DateTime.Now,
                Id = "News",
                Title = "News",
                NewsEntities = pages.Cast<INewsEntityData>().ToList()
            });
            // If the hide message has already arrived, the newsfeed is opened now; otherwise the
            // later hide message opens it.
            if (_loadingScreenIsHidden)
            {
                OnLoadingScreenWasHidden(null);
            }
            
        }

        private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b)
        {
            // Compares b against a so that the highest priority sorts first.
            return b.Data.Priority.CompareTo(a.Data.Priority);
        }
        private void InitNotificationHandler()
		{	    
		}	
	}
}

/*
 * Popup that lists all daily gifts in a swipe list, ordered by Day, and marks the ones just
 * granted. ProcessData stores the granted set and feeds the ordered gifts to a lazily built
 * content provider. The provider calls UpdateGift or ResetGift for each list cell.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Gifts;
using GalsaNia.Quatatia.Modules.Gifts.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Gifts.Scripts
{
    public class DailyGiftsNotification : AbstractNotification<DailyGiftsNotificationData>
    {
        public Text Title;
        public SwipeListConfig SwipeListConfig;

        SwipeListContentProvider<DailyGiftViewModel, IGift> _contentProvider;
        SwipeListContentProvider<DailyGiftViewModel, IGift> _ContentProvider
        {
            get
            {
                // Built on first use, so SwipeListConfig is read only once the popup receives
                // data.
                if (_contentProvider == null)
                {
                    _contentProvider = new SwipeListContentProvider<DailyGiftViewModel, IGift>(SwipeListConfig);
                    _contentProvider.UpdateDelegate = UpdateGift;
                    _contentProvider.ResetDelegate = ResetGift;
                }
                return _contentProvider;
            }
        }

        System.Collections.Generic.IEnumerable<IGift> _granted;

        protected override void ProcessData(DailyGiftsNotificationData data)
        {
            Title.text = Loca.Get("daily_gift_title");
            
            _granted = data.Granted;
            _ContentProvider.UpdateData(data.Gifts.OrderBy((IGift each) => { return each.Day; }));
            SwipeListConfig.UpdateDataProvider(_ContentProvider);
        }

        void UpdateGift(DailyGiftViewModel vm, IGift data, int index)
        {
            vm.Gift = data;
            // Contains checks object equality. It matches because the granted gifts are the same
            // VOGift instances that the provider returns in its full list.
            vm.Granted = _granted.Contains(data);
        }

        void ResetGift(DailyGiftViewModel vm, int index)
        {
            // A null gift makes the cell view hide itself.
            vm.Gift = null;
        }
    }

    /// <summary>
    /// Data for the daily gifts popup: the full gift list and the granted subset. The title and
    /// content are empty because the popup sets its own title.
    /// </summary>
    public class DailyGiftsNotificationData : INotificationData
    {
        public DailyGiftsNotificationData(System.Collections.Generic.IEnumerable<IGift> gifts, System.Collections.Generic.IEnumerable<IGift> granted)
        {
            Gifts = gifts;
            Granted = granted;
        }

        public System.Collections.Generic.IEnumerable<IGift> Gifts { get; private set; }

        public System.Collections.Generic.IEnumerable<IGift> Granted { get; private set; }

        #region INotificationData implementation

        public string Title
        {
            get { return string.Empty; }
        }

        public string Content
        {
            get { return string.Empty; }
        }

        public PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_INACTIVITY_GIFT; }
        }

        public bool ShowInForeignPark
        {
            // The popup may also appear while the player is in a friend's park.
            get { return true; }
        }

        #endregion
    }
}

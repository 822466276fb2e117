/*
 * Shows a deco storage chamber as a paged swipe list of tiles and handles collecting, inspecting
 * and buying slots. OnAwake builds the list provider and the shared _decoViewDatas list once. Init
 * reads the chamber and its DecoStorageChamberModule from the window action and subscribes to
 * deco-moved messages, and LateInit then calls Refresh. Refresh rebuilds _decoViewDatas from the
 * chamber's decorations, hands it to the provider and restores the page. Tiles call back into
 * OnDecoClicked and BuyDecoSlot by method name, and each of those ends in Refresh or a popup.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UniExtensions;
using UnityEngine;
using Quatatia.Modules.Container;
using Quatatia.Modules.Container.commands;
using Quatatia.Modules.Container.messages;
using Quatatia.Modules.Container.ui;

namespace Assets.Quatatia.Modules.Container.ui 
{
    public class DecoStorageChamberWindow : BaseWindow<ChamberWindowAction>
    {
        public SwipeListConfig ListConfig;

        private SwipeListContentProvider<ChamberDecoViewModel, ChamberDecoViewData> _pageContentProvider;

        private List<ChamberDecoViewData> _decoViewDatas;
        private DecoStorageChamberModule _chamberModule;
        private VODecoStorageChamber _chamber;

        protected override void Init()
        {
            base.Init();
            // The cast yields null when the chamber is another type, and CreateDecoViewData reads
            // _chamber.Decorations, so this window needs a VODecoStorageChamber.
            _chamber = _windowAction.Chamber as VODecoStorageChamber;
            _chamberModule = _windowAction.Container.Owner.GetModule<DecoStorageChamberModule>();

            // The subscription is registered for cleanup, so deco-moved messages rebuild the list
            // only while the window is set up.
            AddSubscribtionForCleanup(_bus.Subscribe<ChamberDecoMovedMessage>(OnChamberDecoChanged));

            // When the provider already exists, every child under the list is handed to
            // DeletePageContent, so LateInit's Refresh starts from no pages.
            if (_pageContentProvider != null)
            {
                foreach (var child in ListConfig.transform.Children())
                {
                    _pageContentProvider.DeletePageContent(child.gameObject);   
                }
            }
        }

        protected override void LateInit()
        {
            // Refresh runs before base.LateInit and depends on _chamber and _chamberModule, which
            // Init has set.
            Refresh();
            base.LateInit();
        }

        public override void OnAwake()
        {
            base.OnAwake();
            // The guard creates the provider and the list it is fed only once per component; later
            // Refresh calls clear and reuse the same list.
            if (_pageContentProvider == null)
            {
                _decoViewDatas = new List<ChamberDecoViewData>();
                _pageContentProvider = new SwipeListContentProvider<ChamberDecoViewModel, ChamberDecoViewData>(ListConfig)
                    {
                        UpdateDelegate = UpdateDeco,
                        ResetDelegate = ResetDeco
                    };
            }
        }

        /// <summary>
        /// Assigning Data makes the tile redraw itself through its Data setter.
        /// </summary>
        private void UpdateDeco(ChamberDecoViewModel model, ChamberDecoViewData data, int index)
        {
            model.Data = data;
        }

        /// <summary>
        /// A reset tile gets null, which ChamberDecoViewModel draws as a locked slot.
        /// </summary>
        private void ResetDeco(ChamberDecoViewModel model, int index)
        {
            model.Data = null;
        }

        public void OnDecoClicked(ChamberDecoViewModel vm)
        {
            // Locked tiles (null data) and empty slots (Count 0) do nothing when clicked.
            if (vm == null || vm.Data == null || vm.Data.Count == 0)
            {
                return;
            }
            // A ready deco is collected at once and the list is rebuilt. Otherwise a popup opens
            // with its rewards and charge progress, and it gets the container so that it can move
            // or remove the deco.
            if (_chamberModule.DecoCollectable(vm.Data.DecorationId))
            {
                _chamberModule.CollectDeco(vm, true);
                Refresh();
            }
            else
            {
                NotificationConfig config = new NotificationConfig(typeof(ChamberDecoNotification), new NotificationButton[0],
                    new ChamberDecoNotificationData
                        {
                            DecoViewData = vm.Data,
                            Container = _windowAction.Container,
                        });
                _bus.Publish(new ShowPopupMessage(this, config));
            }
        }

        public void OnBackButtonClicked()
        {
            OnCloseClicked();

            ContainerWindowAction windowAction = new ContainerWindowAction(_windowAction.Container);
            _bus.Publish(new Navigate(this, typeof(ContainerWindow), NavigateAction.Show, WindowMode.RessourcesUsable, windowAction, false));
        }

        /// <summary>
        /// Remembers the current page, rebuilds the data and then restores that page, clamped to
        /// the new page count. For example, if the list was on page 3 and PageCount is now 3, it
        /// jumps to page 2; on page 0 no jump is made. With jumptToLastPage it shows the last page
        /// instead, where the trailing empty and locked entries sit.
        /// </summary>
        public void Refresh(bool jumptToLastPage = false)
        {
            int page = _pageContentProvider.CurrentPageIndex;
            CreateDecoViewData();
            _pageContentProvider.UpdateData(_decoViewDatas);
            ListConfig.UpdateDataProvider(_pageContentProvider);
            if (jumptToLastPage)
            {
                _pageContentProvider.JumpToPage(_pageContentProvider.PageCount - 1);
            }
            else if (page > 0)
            {
                _pageContentProvider.JumpToPage(page < _pageContentProvider.PageCount ? page : _pageContentProvider.PageCount - 1);
            }
        }

        /// <summary>
        /// Groups the chamber's decorations by decoration id into one tile each, in first-seen
        /// order. Count counts copies and CollectableCount counts the ready ones, while
        /// NextChargeTime, Collectable and TimesUsed come from the copy that charges earliest.
        /// Example: copies of one id that are ready, 300 s away and 60 s away give Count 3,
        /// CollectableCount 1 and the ready copy's time.
        /// </summary>
        private void CreateDecoViewData()
        {
            DecorationFactory factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<DecorationFactory>();
            _decoViewDatas.Clear();
            foreach (VOChamberDeco deco in _chamber.Decorations)
            {
                // A new tile starts from this copy's values; zero or negative remaining seconds
                // count as ready for both Collectable and CollectableCount.
                if (!_decoViewDatas.Any(v => v.DecorationId.Equals(deco.decoration_id)))
                {
                    _decoViewDatas.Add(new ChamberDecoViewData
                        {
                            DecorationId = deco.decoration_id,
                            DecorationTemplate = factory.Templates.GetTemplate(deco.decoration_id),
                            NextChargeTime = deco.next_charge_time,
                            Collectable = deco.next_charge_time.GetRemainingSeconds() <= 0,
                            Count = 1,
                            TimesUsed = deco.times_used,
                            CollectableCount = deco.next_charge_time.GetRemainingSeconds()  <= 0 ? 1 : 0
                        });
                }
                else
                {
                    ChamberDecoViewData viewData = _decoViewDatas.First(v => v.DecorationId.Equals(deco.decoration_id));
                    viewData.Count++;
                    if (deco.next_charge_time.GetRemainingSeconds() <= 0)
                    {
                        viewData.CollectableCount++;
                    }
                    // An earlier charge time replaces the tile's timing, so the tile counts down
                    // to the first copy that becomes ready.
                    if (deco.next_charge_time - viewData.NextChargeTime < 0)
                    {
                        viewData.NextChargeTime = deco.next_charge_time;
                        viewData.Collectable = deco.next_charge_time.GetRemainingSeconds() <= 0;
                        viewData.TimesUsed = deco.times_used;
                    }
                }
            }
            // Pads the list with Count 0 tiles, drawn as empty slots, up to MaxSlots; when
            // distinct ids already reach MaxSlots nothing is added.
            for (var i = _decoViewDatas.Count; i < _chamber.MaxSlots; i++)
            {
                _decoViewDatas.Add(new ChamberDecoViewData{Count = 0});
            }
            // A single null entry, drawn as a locked tile whose button calls BuyDecoSlot, is added
            // only when the count is a multiple of six. Example: MaxSlots 12 with three distinct
            // ids gives 12 entries and then a 13th null one, while MaxSlots 10 gives 10 entries
            // and no locked tile.
            if (_decoViewDatas.Count % 6 == 0)
            {
                _decoViewDatas.Add(null);
            }
        }

        /// <summary>
        /// The price grows with each slot bought beyond the free ones: UnlockSlotPrice × (MaxSlots
        /// − InitialFreeSlots + 1)^1.2, rounded up, in premium currency. Example: with price 10 and
        /// 6 free slots, a slot costs 10 at MaxSlots 6 and 23 at MaxSlots 7 (10 × 2.297).
        /// </summary>
        public void BuyDecoSlot()
        {
            IPaymentManager paymentManager = _serviceLocator.GetService<IPaymentManager>();
            VODecoStorageChamberTemplate chamberTemplate = ServiceLocator.Instance.GetService<IContainerManager>().
                GetChamberTemplate(_windowAction.Container.Data.container_id, _windowAction.Chamber.Type) as VODecoStorageChamberTemplate;
            IPrice price =
                new VOPrice(
                    (uint)
                    Mathf.CeilToInt(chamberTemplate.UnlockSlotPrice*
                                    Mathf.Pow(_chamber.MaxSlots - chamberTemplate.InitialFreeSlots + 1, 1.2f)),
                    Currency.Premium);
            BuyContainerChamberSlotRequest request = new BuyContainerChamberSlotRequest(_chamber, price);
            // The request runs only when the confirmation popup calls back; after that the list is
            // rebuilt and jumps to its last page.
            request.ShowConfirmationPopup(Loca.Get("buy_decochamber_slot_popup_title"), Loca.Get("buy_decochamber_slot_popup_content"), n =>
				{
					paymentManager.ExecuteRequest(request);
					Refresh(true);
				}, "berateradon", null, false);
        }

        /// <summary>
        /// Any deco-moved message triggers a full rebuild, whatever the message contains.
        /// </summary>
        private void OnChamberDecoChanged(ChamberDecoMovedMessage msg)
        {
            Refresh();
        }
    }
}

/*
 * Keeps the scrollable list of action buttons. Awake subscribes to bus messages; each add handler
 * instantiates the matching prefab under the scroll content, wires its click and destroy handlers,
 * and records the button in _buttons. Pending-reward buttons are merged by reward type and
 * parameters, and they carry a count that add, destroy and grant messages raise or lower. Changes
 * end in UpdateAll, which re-sorts _buttons by priority and reorders the children to match.
 * _buttons is created in Awake, so the public spawn methods need Awake to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.UI.Various;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Quatatia.Alvario.Ads;
using Quatatia.Alvario.PrimeDay;
using Alvario.GameCore.UI.PrimeDayOffers;
using Alvario.Stonies.Modules.PendingRewards;
using Alvario.Stonies.Modules.TimeChallenge;
using Alvario.Stonies.Payment;
using Alvario.Stonies.Tracking.UI.FirstPaymentItem;
using Alvario.Stonies.UI.Starterpack;
using Alvario.Stonies.UI.TimeChallenge;

namespace Alvario.Stonies.UI
{
	public class ActionButtons : MonoBehaviour
	{
		private IMessageBus _bus;
		/// <summary>
		/// Buttons currently shown. After each UpdateAll they are in the same order as the scroll
		/// content's children.
		/// </summary>
		private List<ActionButton> _buttons;

		[Tooltip("Assign button prefab of time challenge button here")]
		public TimeChallengeButton BtnTimeChallengePrefab;

		[Tooltip("Assign button prefab of starterpack button here")]
		public StarterpackButton BtnStarterpack;

		[Tooltip("Assign button prefab of pending reward button here")]
		public PendingRewardButton BtnRewardButton;

		[Tooltip("Assign button prefab of first payment item reward here")]
		public FirstPaymentItemButton BtnFirstPayment;

		[Tooltip("Assign button prefab of a prime day offer here")]
		public PrimeDayOfferButton BtnPrimeDayOffer;

		[Tooltip("Assign button prefab of the camera button for ad videos here")]
		public AdVideoActionButton BtnAdVideoButton;

		[SerializeField]
		protected UnityEngine.UI.ScrollRect SclButtons;
		


		public void SpawnTimeChallengeButton(VOTimeChallenge timeChallenge, Action<VOTimeChallenge> del)
		{
			// Collected and upgrade-state challenges get no button. Any other state spawns a new
			// button on every call.
			if (timeChallenge.State == TimeChallengeState.STATE_COLLECTED || timeChallenge.State == TimeChallengeState.STATE_UPGRADE)
			{
				return;
			}

			var btnTimeChallenge = Instantiate(this.BtnTimeChallengePrefab, this.SclButtons.content, false);
			btnTimeChallenge.SetData(timeChallenge, _bus);
			btnTimeChallenge.OnClick += del;

			// Lets the button take itself out of _buttons when it reports its destruction, so
			// later sorts don't include it.
			btnTimeChallenge.OnDestroy += OnButtonDestroyed;
			
			_buttons.Add(btnTimeChallenge);

			UpdateAll();
		}

		/// <summary>
		/// In the shown code, only time-challenge and ad-video buttons are hooked to this handler.
		/// </summary>
		private void OnButtonDestroyed(ActionButton button)
		{
			_buttons.Remove(button);
		}

		public void SpawnStarterpack(VOPaymentPackage paymentItem, Action<VOPaymentPackage> del)
		{
			var btnStarterpack = Instantiate(this.BtnStarterpack, this.SclButtons.content, false);
			btnStarterpack.SetData(paymentItem, _bus);
			btnStarterpack.OnClick += del;
			_buttons.Add(btnStarterpack);

			UpdateAll();
		}

		public void SpawnPrimeDayOfferButton(VOPrimeDayOfferTemplate template, Action<VOPrimeDayOfferTemplate> del)
		{
			var btnPrimeDayOffer = Instantiate(this.BtnPrimeDayOffer, this.SclButtons.content, false);
			btnPrimeDayOffer.SetData(template, _bus);
			btnPrimeDayOffer.OnClick += del;
			_buttons.Add(btnPrimeDayOffer);

			UpdateAll();
		}

		/// <summary>
		/// Reuses an existing pending-reward button whose reward has the same Type and an
		/// element-by-element equal Params sequence, raising its count instead of adding a second
		/// button. For example, two identical rewards give one button whose count was raised once.
		/// </summary>
		private void SpawnPendingRewardButton(VOReward reward, Action<VOReward> del)
		{
			foreach (var pendingRewardButton in _buttons)
			{
				if (pendingRewardButton is PendingRewardButton == false)
				{
					continue;
				}

				var button = pendingRewardButton as PendingRewardButton;

				if (button.GetData().Type != reward.Type || button.GetData().Params.SequenceEqual(reward.Params) == false) continue;
				
				button.IncreaseCount();

				// Returning here skips UpdateAll, since the set of buttons has not changed.
				return;
			}

			var btnReward = Instantiate(this.BtnRewardButton, this.SclButtons.content, false);
			btnReward.SetData(reward, _bus);
			btnReward.OnClick += del;
			_buttons.Add(btnReward);

			UpdateAll();
		}

		protected void UpdateAll()
		{
			// Sets one scrollbar step per child, and scrolling switches on only above four
			// children: 4 buttons leave it off, 5 turn it on.
			this.SclButtons.verticalScrollbar.numberOfSteps = this.SclButtons.content.transform.childCount;
			this.SclButtons.enabled = this.SclButtons.content.transform.childCount > 4;
			// Sorts with ActionButton.CompareTo, highest priority first. The loop then moves each
			// button to its list index so the layout shows that order.
			_buttons.Sort();

			for (int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].transform.SetSiblingIndex(i);
			}
		}

		protected void Awake()
		{
			// Creates the list and takes the bus from the service locator before subscribing,
			// since the handlers below use both.
			_buttons = new List<ActionButton>();
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_bus.Subscribe<AddTimeChallengeMessage>(OnAddTimeChallenge);
			_bus.Subscribe<AddStarterpackMessage>(OnAddStarterpack);
			_bus.Subscribe<DestroyButtonMessage>(OnDestroyButton);
			_bus.Subscribe<DestroyPendingRewardMessage>(OnDestroyPendingRewardButton);
			_bus.Subscribe<AddPendingRewardMessage>(OnAddPendingReward);
			_bus.Subscribe<TerminateGameMessage>(OnTerminateGame);
			_bus.Subscribe<OnSubmitPendingRewardMessage>(this.OnGrantPendingReward);
			_bus.Subscribe<AddFirstPaymentItemsMessage>(this.OnAddFirstPaymentItem);
			_bus.Subscribe<ShowPrimeDayOfferButtonMessage>(this.OnShowPrimeDayOfferButton);
			_bus.Subscribe<AddAdVideoButtonMessage>(OnAddAdVideoButton);
		}

		
		private void OnAddAdVideoButton(AddAdVideoButtonMessage addAdVideoButtonMessage)
		{
			var adButton = Instantiate(this.BtnAdVideoButton, this.SclButtons.content, false);

			adButton.OnClick += addAdVideoButtonMessage.OnClick;
			adButton.SetData(addAdVideoButtonMessage.Data, _bus);
			adButton.OnDestroy += OnButtonDestroyed;
			_buttons.Add(adButton);

			UpdateAll();
		}

		/// <summary>
		/// Finds the first button of the requested kind; when there is none, only the layout
		/// refresh runs. An enum value without a case throws ArgumentOutOfRangeException.
		/// </summary>
		private void OnDestroyButton(DestroyButtonMessage destroyButtonMessage)
		{
			ActionButton toDestroy;
			switch (destroyButtonMessage.ButtonToDestroy)
			{
				case DestroyButtonMessage.Button.Starterpack:
					toDestroy = _buttons.Find(b => b is StarterpackButton);
					break;
				case DestroyButtonMessage.Button.FirstPayment:
					toDestroy = _buttons.Find(b => b is FirstPaymentItemButton);
					break;
				case DestroyButtonMessage.Button.PrimeDayOfferButton:
					toDestroy = _buttons.Find(b => b is PrimeDayOfferButton);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			if (toDestroy != null)
			{
				_buttons.Remove(toDestroy);
				Destroy(toDestroy.gameObject);
			}
			
			UpdateAll();
		}


		/// <summary>
		/// Finds the first pending-reward button whose reward matches by Type and Params. A count
		/// above one is lowered; otherwise the button is removed and destroyed.
		/// </summary>
		private void OnDestroyPendingRewardButton(DestroyPendingRewardMessage msg)
		{
			foreach (var pendingRewardButton in _buttons)
			{
				if (pendingRewardButton is PendingRewardButton)
				{
					var button = pendingRewardButton as PendingRewardButton;

					if (button.GetData().Type != msg.PendingReward.Type
						|| button.GetData().Params.SequenceEqual(msg.PendingReward.Params) == false) continue;
						
					if (button.CurrentCount > 1)
					{
						button.DecreaseCount();
					}
					else
					{
						// The return right after this removal stops the foreach before it steps
						// the modified list, which would throw InvalidOperationException.
						_buttons.Remove(pendingRewardButton);
						Destroy(pendingRewardButton.gameObject);
						UpdateAll();
					}

					return;
				}
			}
		}

		private void OnAddFirstPaymentItem(AddFirstPaymentItemsMessage addFirstPaymentItemsMessage)
		{
			var btnFirstPayment = Instantiate(this.BtnFirstPayment, this.SclButtons.content, false);
			// Builds one button from the first entry of Items, so the message needs at least one
			// item.
			btnFirstPayment.SetData(addFirstPaymentItemsMessage.Items[0], _bus);

			_buttons.Add(btnFirstPayment);

			UpdateAll();
		}

		/// <summary>
		/// Uses the same matching and count rule as OnDestroyPendingRewardButton when a pending
		/// reward is submitted. The failed cast gives null, which skips buttons of other kinds.
		/// </summary>
		private void OnGrantPendingReward(OnSubmitPendingRewardMessage onSubmitPendingRewardMessage)
		{
			foreach (var pendingRewardButton in _buttons)
			{
				var button = pendingRewardButton as PendingRewardButton;

				if (button == null) continue;
				
				if (button.GetData().Type != onSubmitPendingRewardMessage.Reward.Type 
					|| button.GetData().Params.SequenceEqual(onSubmitPendingRewardMessage.Reward.Params) == false) continue;
					
				if (button.CurrentCount > 1)
				{
					button.DecreaseCount();
				}
				else
				{
					_buttons.Remove(button);
					Destroy(button.gameObject);
					UpdateAll();
				}

				return;
			}
		}

		/// <summary>
		/// Destroys each button still alive and clears the list. The null checks use Unity's
		/// overloaded equality, which also treats already destroyed objects as null, so buttons
		/// destroyed earlier are skipped.
		/// </summary>
		private void OnTerminateGame(TerminateGameMessage terminateGameMessage)
		{
			
			if (_buttons == null)
			{
				return;
			}

			foreach (var button in _buttons)
			{
				if (button == null)
				{
					continue;
				}

				if (button.gameObject == null)
				{
					continue;
				}
				Destroy(button.gameObject);
			}
			
			_buttons.Clear();
			// Refreshes the scrollbar settings after clearing; on an empty list the sort and
			// reorder do nothing.
			UpdateAll();

		}

		private void OnAddPendingReward(AddPendingRewardMessage addPendingRewardMessage)
		{
			this.SpawnPendingRewardButton(addPendingRewardMessage.Reward, addPendingRewardMessage.OnClick);
		}

		private void OnAddStarterpack(AddStarterpackMessage addStarterpackMessage)
		{
			this.SpawnStarterpack(addStarterpackMessage.PaymentItem, addStarterpackMessage.OnClick);
		}

		private void OnAddTimeChallenge(AddTimeChallengeMessage onSetTimeChallengeActive)
		{
			// Passes the challenge's Data value object on, so the state check in
			// SpawnTimeChallengeButton applies to it.
			this.SpawnTimeChallengeButton(onSetTimeChallengeActive.TimeChallenge.Data, onSetTimeChallengeActive.OnClick);
		}

		private void OnShowPrimeDayOfferButton(ShowPrimeDayOfferButtonMessage showPrimeDayOfferButtonMessage)
		{
			this.SpawnPrimeDayOfferButton(showPrimeDayOfferButtonMessage.Template, showPrimeDayOfferButtonMessage.OnClick);
		}
	}
}

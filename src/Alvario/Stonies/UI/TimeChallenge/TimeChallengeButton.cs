/*
 * Drives a HUD button for one time challenge. SetData stores the challenge, snapshots its state,
 * picks the icon from the challenge template and applies the matching look. FixedUpdate then
 * refreshes the countdown label each tick and re-applies the look when the live state differs from
 * the snapshot. Fail, running and success map to an outline colour and checkmark. A collected
 * challenge raises OnDestroy and removes the button.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Alvario.Stonies.Modules.TimeChallenge;

namespace Alvario.Stonies.UI.TimeChallenge
{
	public class TimeChallengeButton : DataButton<VOTimeChallenge>
	{
		[SerializeField]
		protected Text LblTime;

		[SerializeField]
		protected Image ImgCheckmark;

		[SerializeField]
		protected Image Icon;

		public override event Action<VOTimeChallenge> OnClick;

		public override event Action<ActionButton> OnDestroy;

		protected int StartState;

		protected virtual void FixedUpdate()
		{
			if (Data == null)
			{
				return;
			}

			float RemainingTimeForChallenge = Data.RemainingTime - (Time.realtimeSinceStartup - Data.TimeOfCreation);

			LblTime.text = DateUtils.timeSpanString(RemainingTimeForChallenge);

			// Once the time runs out, the formatted span is replaced by a plain 0.
			if (RemainingTimeForChallenge <= 0)
			{
				LblTime.text = "0"; 
			}

			// StartState is set only in SetData, so this compares the live state against the state
			// at that moment.
			if (StartState != Data.State)
			{
				ChangeTimeChallengeButtonState();
			}
		}

		public override void Click()
		{
			if (OnClick != null)
			{
				OnClick(Data);
			}
		}

		protected override int Priority
		{
			get
			{
				return 10;
			}
		}

		protected override void ChangeState(ActionButton.ButtonState state)
		{
			switch (state)
			{
				case ButtonState.Running:
					LblTime.gameObject.GetComponent<Outline>().effectColor = Color.black;
					ImgCheckmark.gameObject.SetActive(false);
					break;
				case ButtonState.Failed:
					LblTime.gameObject.GetComponent<Outline>().effectColor = Color.red;
					ImgCheckmark.gameObject.SetActive(false);
					break;
				case ButtonState.Success:
					LblTime.gameObject.GetComponent<Outline>().effectColor = Color.black;
					ImgCheckmark.gameObject.SetActive(true);
					break;
				default:
					// Only the three button states above are handled; any other value throws.
					throw new ArgumentOutOfRangeException("state", state, null);
			}
		}

		/// <summary>
		/// A value of -1 means the challenge's current state is used. State values with no case
		/// leave the button unchanged.
		/// </summary>
		protected void ChangeTimeChallengeButtonState(int desiredState = -1)
		{
			if (desiredState == -1)
			{
				desiredState = Data.State;
			}

			switch (desiredState)
			{
				case TimeChallengeState.STATE_FAIL:
					ChangeState(ButtonState.Failed);
					break;
				case TimeChallengeState.STATE_RUNNING:
					ChangeState(ButtonState.Running);
					break;
				case TimeChallengeState.STATE_SUCCESS:
					ChangeState(ButtonState.Success);
					break;
				case TimeChallengeState.STATE_COLLECTED:
					// OnDestroy fires before Destroy, while the button is still intact.
					if (OnDestroy != null)
					{
						OnDestroy(this);
					}
					Destroy(gameObject);
					break;
			}
		}

		public override void SetData(VOTimeChallenge timeChallenge, IMessageBus messageBus)
		{
			base.SetData(timeChallenge, messageBus);
			StartState = timeChallenge.State;

			Sprite sprite;

			var timeChallengeTmp = ServiceLocator.Instance.GetService<Modules.TimeChallenge.ITimeChallengeManager>().GetTemplate(timeChallenge.TemplateId);
			// The template must exist. An empty Icon falls back to the generic time-challenge
			// icon.
			if (string.IsNullOrEmpty(timeChallengeTmp.Icon))
			{
				sprite = IconUtils.GetIcon("TimeChallenge/timechallenge_icon");
			}
			else
			{
				sprite = IconUtils.GetIcon("TimeChallenge/" + timeChallengeTmp.Icon);
			}

			Icon.sprite = sprite;
			Icon.SetNativeSize();

			ChangeTimeChallengeButtonState();
		}
	}
}

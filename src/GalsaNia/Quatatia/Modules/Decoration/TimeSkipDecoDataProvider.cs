/*
 * Makes a decoration a limited-use time skip that stays collectable while times_used is below the
 * template's MaxSkips, with no timer. A click only opens the time-skip info panel. UseTimeSkip
 * then starts an input mode in which the player picks a target for the first pending reward, and
 * the collect command runs on submit. The inherited sparkle is switched off.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.GameCore.UI.TimeSkip;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Commands;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Rewards;

namespace GalsaNia.Quatatia.Modules.Decoration
{
	public class TimeSkipDecoDataProvider : DecorationDataProvider, IVisualStateProvider
	{
		private bool _currentlyCollecting;

		public TimeSkipDecoDataProvider(GameEntity owner, VODecorationTemplate template, VODecoration deco, IMessageBus messageBus) : base(owner, template, deco, messageBus)
		{
		}

		public override bool Collectable
		{
			get
			{
				if (this.data == null || this.template == null)
				{
					return false;
				}
				// With MaxSkips 3, times_used values 0 to 2 are collectable and 3 is not.
				if (this.data.times_used < this.template.MaxSkips)
				{
					return true;
				}
				return false;
			}
		}

		public override bool EntityClicked(bool ownPark)
		{
			if (ownPark)
			{
				this._messageBus.Publish<ShowIngameInfoMessage>(new ShowIngameInfoMessage(this, typeof(TimeSkipDecoIngameInfo), Owner, true, null));
				return true;
			}
			return false;
		}

		/// <summary>
		/// The player taps the object that takes the next skip; tapping elsewhere, or this
		/// decoration, keeps the skip.
		/// </summary>
		public void UseTimeSkip()
		{
			// The flag blocks a second input mode while one is open; both submit and decline clear
			// it.
			if (!this.Collectable || this._currentlyCollecting)
			{
				return;
			}
			this._currentlyCollecting = true;
			// First() throws if next_rewards is empty.
			var mode = new TimeSkipRewardInputMode(this.Data.next_rewards.First(), Owner);
			mode.OnSubmit = target =>
			{
				this._currentlyCollecting = false;
				new CollectTimeSkipDecorationRewardCommand(this, target).Execute();
			};
			mode.OnDecline = () => this._currentlyCollecting = false;
			ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(mode);
		}

		public bool HasVisualState(string state)
		{
			// Matches the number of skips left: with MaxSkips 3 and times_used 1, only
			// "skips_left_2" matches.
			return this.Data != null && this.Template != null && "skips_left_" + (this.Template.MaxSkips - this.Data.times_used) == state;
		}

		/// <summary>
		/// Left empty, so no sparkle is ever created, and the inherited Collect, which needs one,
		/// does nothing here.
		/// </summary>
		public override void CheckSparkle()
		{
		}
	}
}

/*
 * Drives the in-game info panel for a praying building: a countdown label and a cancel action
 * behind a confirmation popup. Init resolves the building data and its VOPrayingSlot, which is the
 * same object the commands change. OnTick rewrites the remaining time on each tick. CancelPraying
 * shows a yes button whose callback runs CancelPrayingCommand and hides this panel.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Items.Praying.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Praying
{
	public class PrayingIngameInfo : ResourceIngameInfo
	{
		public BuildingDataProvider Building { get; private set; }
		
		private VOPrayingSlot _prayingSlot;

		public PrayingIngameInfo()
		{
			
		}

		public override void Init ()
		{
			base.Init ();
			
			Building = Entity.GetModule<BuildingDataProvider>();
			
			// Init must run before any tick or cancel, since both read this slot.
			_prayingSlot = Building.Data.PrayingSlot;

			_forceShow = true;
		}

		public void CancelPraying()
		{
			_messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("praying_cancel_popup_content"), Loca.Get("praying_cancel_popup_title"), "berateradon", new[] { new NotificationButton(Loca.Get("alert_button_yes"), OnCancelConfirmed) }));
		}

		private void OnCancelConfirmed(INotification not)
		{
			// Checked again when the popup is confirmed because the prayer may have finished or
			// been cleared while the popup was open, and then nothing happens.
			if(_prayingSlot.CompletionTime != null && _prayingSlot.CompletionTime.GetRemainingSeconds() > 0)
			{
				var cmd = new CancelPrayingCommand(_prayingSlot, Building.Owner);
				cmd.Execute();

				_messageBus.Publish(new HideIngameInfoMessage(this, typeof(Modules.Praying.PrayingIngameInfo), Building.Owner, true));	
			}
		}

		protected override void OnTick()
		{
			base.OnTick();
			
			RefreshTimeLabel();
		}

		/// <summary>
		/// Left empty, so refreshing does nothing here and the time label is updated only through
		/// OnTick.
		/// </summary>
		protected override void Refresh (bool forceRefresh = false)
		{
			
		}

		private void RefreshTimeLabel()
		{
			if (TimeLabel != null) 
			{
				// With no completion time the label is cleared, otherwise it shows the remaining
				// seconds formatted as a time span.
				TimeLabel.text = (_prayingSlot.CompletionTime != null) ? DateUtils.timeSpanString(_prayingSlot.CompletionTime.GetRemainingSeconds()) : string.Empty;
				
			}
		}
	}
}

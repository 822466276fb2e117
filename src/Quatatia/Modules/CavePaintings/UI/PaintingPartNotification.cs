/*
 * Popup for one painting part taken from a box: it shows the part with its number and lets the
 * player place it in its painting or recycle the box. Placing is blocked when the player's evo
 * level is below the painting's, or when the manager reports the part as not usable. ProcessData
 * sets up the view from the notification data, and both button handlers act on that same data and
 * then close the popup.
 */
using GalsaNia.Core.Service;
using Quatatia.Modules.CavePaintings.Paintings;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using Quatatia.Modules.CavePaintings.Commands;
using Quatatia.Modules.CavePaintings.PaintingParts;
using System.Linq;
using Assets.Quatatia.Modules.CavePaintings.Messages;

namespace Quatatia.Modules.CavePaintings.UI
{
	public class PaintingPartNotification : AbstractNotification<PaintingPartNotificationData>
	{
		public PaintingPartViewModel PartVM;
		public Button BtnUsePart;
		public Text TxtTitle;
		public Text TxtNotUsable;

		VOPaintingTemplate _paintingTemplate;

		protected override void ProcessData(PaintingPartNotificationData data)
		{
			base.ProcessData(data);
			SkipCloseAnimation = true;

			_paintingTemplate = _serviceLocator.GetService<IPaintingsManager>().GetPaintingTemplateForPart(data.PaintingPartId);
			// First throws if the template has no part with this id.
			var currentPart = _paintingTemplate.Parts.First(p => p.Id.Equals(data.PaintingPartId));
			var partdata = new PaintingPartData(data.PaintingPartId, true, false, true);

			// Numbers parts in blocks of nine per painting, with rows of three, counting from one.
			// For example, painting index 1, yPos 2 and XPos 0 give 9 + 6 + 0 + 1 = 16.
			PartVM.PartNumber = _paintingTemplate.PaintingIndex * 9 + currentPart.yPos * 3 + currentPart.XPos + 1;
			PartVM.Data = partdata;

			if (_paintingTemplate.EvoLevel > _serviceLocator.GetService<IUserManager>().User.EvoLevel)
			{
				BtnUsePart.interactable = false;
				TxtNotUsable.text = Loca.Get("paintingpart_not_usable_evolevel");
			}
			else
			{
				var usable = _serviceLocator.GetService<IPaintingsManager>().PartUsable(data.PaintingPartId);
				BtnUsePart.interactable = usable;

				if (!usable)
				{
					TxtNotUsable.gameObject.SetActive(true);
					TxtNotUsable.text = Loca.Get("paintingpart_not_usable_already_placed");
				}
				else
				{
					TxtNotUsable.gameObject.SetActive(false);
				}
			}

			TxtTitle.text = Loca.Get((string)_paintingTemplate.Id);
		}

		public void OnUsePaintingPart()
		{
			// _paintingTemplate is set in ProcessData, so this handler relies on the popup having
			// processed its data first.
			var data = GetData() as PaintingPartNotificationData;
			_serviceLocator.GetService<IPaintingsManager>().AddPaintingPartToPainting(data.PaintingBoxId, data.PaintingPartId);
			_bus.Publish<ShowPartAddedEffectMessage>(new ShowPartAddedEffectMessage(this, (string)_paintingTemplate.Id, data.PaintingPartId, PartVM.transform.position));
			Close();
		}

		public void OnRecyclePaintingPart()
		{
			var data = GetData() as PaintingPartNotificationData;
			_serviceLocator.GetService<IPaintingsManager>().RecyclePaintingBox(data.PaintingBoxId, data.PaintingPartId);
			Close();
		}
	}

	public class PaintingPartNotificationData : INotificationData
	{
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get { return false; } }
		public string Title { get; set; }

		public string PaintingPartId { get; set; }
		public string PaintingBoxId { get; set; }
	}
}

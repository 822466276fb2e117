/*
 * Connects an enclosure entity to its template and saved data. It names the create, update and
 * remove actions sent for it. Clicking it in your own park opens a popup with its description and
 * the share of space its animals use. It can be removed only once its container holds no animal.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;

using System;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class EnclosureDataProvider : ParkObjectDataProvider<VOEnclosureTemplate, VOEnclosure>, IEntityClickedModule, IRemovable
	{
		public EnclosureDataProvider(GameEntity owner, VOEnclosureTemplate template, VOEnclosure enclosure)
			: base(owner, template, enclosure, GameEntityTypeStone.ENCLOSURES)
		{
			// These action names are used by the base provider when the enclosure is created,
			// updated or removed.
			createAction = "createEnclosure";
			updateAction = "updateEnclosure";
			removalAction = "removeEnclosure";
		}

		/// <summary>
		/// A handled click suppresses the context menu, and none is defined anyway.
		/// </summary>
		public bool AvoidContextMenuWhenHandled
		{
			get { return true; }
		}
        public Type ContextMenu
        {
            get { return null; }
        }

        public override CreateEntityCommand CreateEntityCommand()
		{
			return new CreateEnclosureCommand(createAction, this);
		}

        public bool EntityClicked(bool ownPark)
        {
	        if (ownPark)
	        {
		        AnimalFactory animalFactory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<AnimalFactory>();
		        
		        // Each animal adds the required space from its template's tame info.
		        int spaceUsed = 0;
		        foreach (VOAnimal voAnimal in Data.Animals)
		        {
			        spaceUsed += animalFactory.Templates.GetTemplate(voAnimal.TemplateId).TameInfo.required_space;
		        }

		        // For example, animals needing 30 space in an enclosure of Space 40 give 30 / 40 *
		        // 100 = 75, shown as 75 after rounding.
		        double percent = Math.Round(((double)spaceUsed / Template.Space) * 100);
			
		        NotificationConfig config = new NotificationConfig(
			        typeof(StandardNotification),
			        new[] { new NotificationButton(Loca.Get("alert_button_ok"), null) },
			        new StandardNotificationData	
			        {
				        Title = Loca.Get("construction_plan_" + Template.construction_plan_id + "_name"),
				        Content = Loca.Get("construction_plan_" + this.Template.construction_plan_id + "_info_text") + "\n" + Loca.Get("enclosure_space_used").Replace("{0}", percent + String.Empty),
				        Icon = "constructions/" + Template.construction_plan_id
			        });

		        IMessageBus messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
		        messageBus.Publish(new ShowPopupMessage(this, config));
		        return true;
	        }

	        // Returning false in someone else's park lets the click be handled elsewhere.
	        return false;
        }

        public bool Removable()
        {
	        return Owner.GetModule<EnclosureContainerModule>().GetAnyAnimal() == null;
        }
    }
}

/*
 * Fires a task trigger each time an equipment-equipped message arrives for an item whose product
 * template id matches the one given.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Items.Equipment.Tasks
{
    public class EquipTrigger : BaseTaskTrigger
    {
        string _productId;

        public EquipTrigger(IMessageBus bus, string productId)
        {
            AddSubscription (bus.Subscribe<EquipmentEquippedMessage> (OnEquip));
            _productId = productId;
        }


        void OnEquip(EquipmentEquippedMessage msg)
        {
            // Messages for other products are ignored.
            if (msg.Equipment.Template.ProductTemplate.Id == _productId) 
            {
                Trigger();
            }
        }
    }
}

/*
 * Counts equip actions for one equipment id, read from the product parameter; each
 * EquipmentEquippedMessage whose equipment id equals it adds one to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Items.Equipment;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class EquipCondition : TutorialCondition
    {
        private string _productId;

        public EquipCondition(int id, IMessageBus bus) : base(id, bus, 1) { }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "product")
                _productId = param.GetAttribute("value", string.Empty);
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<EquipmentEquippedMessage>(OnEquipped));
        }

        protected override void Deinit()
        {
        }

        private void OnEquipped(EquipmentEquippedMessage msg)
        {
            // The comparison is an exact, case-sensitive string match; without a product parameter
            // _productId stays null and matches only a null id.
            if (msg.Equipment.EquipmentId == _productId)
            {
                Progress++;
            }
        }
    }
}

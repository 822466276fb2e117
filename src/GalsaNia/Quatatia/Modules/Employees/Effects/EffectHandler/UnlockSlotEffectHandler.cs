/*
 * Unlocks or relocks one uncategorised inventory slot of an employee, using the inventory commands
 * for both.
 */
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Employees.Effects.EffectHandler
{
    public class UnlockSlotEffectHandler : IEffectHandler
    {
        public UnlockSlotEffectHandler()
        {
        }

        /// <summary>
        /// Loading does nothing here. Only ActivateEffect changes slots.
        /// </summary>
        public void InitializeEffect(IEmployee employee, IEmployeeEffect effect)
        {
        }

        public void ActivateEffect(IEmployee employee, IEmployeeEffect effect)
        {
            // Unlocks the first locked slot that has no categories. If no such slot exists,
            // nothing happens.
            IEmployeeInventorySlot slot = employee.Inventory.Slots.FirstOrDefault(s => s.Locked && s.Categories.Count() == 0);

            if (slot != null)
            {
                UnlockInventorySlot unlockCmd = new UnlockInventorySlot(slot, employee.Inventory);
                unlockCmd.Execute();
            }
        }

        public void DeactivateEffect(IEmployee employee, IEmployeeEffect effect)
        {
            // Relocks the last unlocked uncategorised slot. Repeated activations unlock slots from
            // the front, and deactivations lock them again from the back.
            IEmployeeInventorySlot slot = employee.Inventory.Slots.LastOrDefault(s => !s.Locked && s.Categories.Count() == 0);

            if (slot != null)
            {
                LockInventorySlotCommand lockCmd = new LockInventorySlotCommand(slot, employee.Inventory);
                lockCmd.Execute();
            }
        }
    }
}

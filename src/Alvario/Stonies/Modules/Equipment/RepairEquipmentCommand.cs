/*
 * Restores a piece of equipment to full durability as a paid command, and defines the popup and
 * data used to offer that repair. The command is built from a price, the equipment, the employee
 * and the inventory slot. When it runs, it sets the equipment's durability back to its template's
 * value, and its transfer data carries the ids of all three. Closing the popup reports the decline
 * to the equipment manager.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Modules.Employees.Inventory;

using GalsaNia.Core.Service;

using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Stonies.Modules.Equipment
{
    public class RepairEquipmentCommand : BasePaymentRequest<RepairEquipmentCommand>
    {
        public readonly IEquipment Equipment;
        public readonly IEmployee Employee;
        public readonly IEmployeeInventorySlot Slot;

        public RepairEquipmentCommand (GalsaNia.Quatatia.Payment.IBasePrice price, IEquipment equipment, IEmployee employee, IEmployeeInventorySlot slot, uint amount = 1u) : base (price, amount)
        {
            Equipment = equipment;
            this.Employee = employee;
            this.Slot = slot;
        }

        protected override void ExecuteCommand ()
        {
            base.ExecuteCommand ();
            // Runs after the base payment step and copies the template's durability, so a repaired
            // item always ends at its template maximum.
            Equipment.Durability = Equipment.Template.Durability;
        }

        protected override void AddTransferData (Dictionary<string, object> data)
        {
            base.AddTransferData (data);
            // These keys are added after the base entries, so a key the base has already added
            // would make Dictionary.Add throw.
            data.Add ("equipment_id", Equipment.EquipmentId);
            data.Add ("employee_id", Employee.Id);
            data.Add ("slot_id", Slot.Id);
        }

        public override string CommandName
        {
            get { return "repairEquipment"; }
        }
    }

    public class RepairEquipmentNotification : StandardNotification
    {
        public void ClickClose ()
        {
            // The popup closes before the manager is told the repair was declined.
            Close ();
            ServiceLocator.Instance.GetService<IEquipmentManager>().DeclineRepair(this);
        }



    }
    public class RepairEquipmentNotificationData : StandardNotificationData 
    {
        public IEquipment Equipment {get;set;}
        public IEmployee Employee { get; set; }
        public IEmployeeInventorySlot Slot { get; set; }
    }
}

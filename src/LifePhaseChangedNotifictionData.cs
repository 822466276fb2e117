/*
 * Notification payload pairing the hidden clone of an employee's previous look with the live
 * employee. Title, content, priority and the foreign-park flag are settable afterwards to satisfy
 * INotificationData.
 */
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

public class LifePhaseChangedNotifictionData : INotificationData
{
    public LifePhaseChangedNotifictionData(GameObject oldEmployee, IEmployee newEmployee)
    {
        OldEmployee = oldEmployee;
        NewEmployee = newEmployee;
    }

    public IEmployeeManager EmployeeManager { get; private set; }

    public string Title { get; set; }
    public string Content { get; set; }
    public PopupPriority Priority { get; set; }
    public bool ShowInForeignPark { get; set; }

    public GameObject OldEmployee { get; set; }
    public IEmployee NewEmployee { get; set; }
}

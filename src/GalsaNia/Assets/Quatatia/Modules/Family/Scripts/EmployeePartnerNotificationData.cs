/*
 * Carries a family's data for a notification popup. At construction it takes the employee manager
 * from the service locator and turns the couple's two employee ids into employee objects.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Linq;

namespace GalsaNia.Assets.Quatatia.Modules.Family.Scripts {
    public class EmployeePartnerNotificationData : INotificationData {
        public EmployeePartnerNotificationData(GalsaNia.Quatatia.Modules.Family.VOFamilyInfo familyInfo) {
            FamilyInfo = familyInfo;

            EmployeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();

            // The couple list is read by position: the second id becomes Female and the first
            // becomes Male. ElementAt throws if the list holds fewer than two ids.
            Female = EmployeeManager.GetEmployee(FamilyInfo.Couple.ElementAt(1));
            Male = EmployeeManager.GetEmployee(FamilyInfo.Couple.ElementAt(0));
        }
        public IEmployeeManager EmployeeManager { get; private set; }

        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }

        public GalsaNia.Quatatia.Modules.Family.VOFamilyInfo FamilyInfo { get; set; }
        public IEmployee Female;
        public IEmployee Male;
    }
}

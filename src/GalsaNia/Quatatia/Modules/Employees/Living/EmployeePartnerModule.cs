/*
 * Shows when an employee of partner age is not yet part of a couple. Being in a couple means the
 * employee's id is in the Couple list of its current living place. UpdateSimulation uses this to
 * show or hide the "needs_partner" pin, and IsSingle applies the same test to drive the partner
 * hint on selection. The module can also show a one-time partner popup and find the first building
 * whose family has no couple.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Family.Scripts;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Living
{
    public class EmployeePartnerModule : IGameEntityModule,  ISimulationListener, IEmployeeSelectedHandler
    {
        private EmployeeDataProvider _employee;
        private IEmployeeManager _employeeManager;
        private bool _searchForPartners;
        private IMessageBus _messageBus;
        /// <summary>
        /// Set on the first popup and never cleared here, so EmployeePartnerPopUp shows its popup
        /// at most once per module instance.
        /// </summary>
        private NotificationConfig _partnerConfig;
        private IInstanceManager _instanceManager;

        public EmployeePartnerModule(EmployeeDataProvider employee, IEmployeeManager employeeManager, IMessageBus messageBus)
        {
            _employee = employee;
            _employeeManager = employeeManager;
            _messageBus = messageBus;
            if (_instanceManager == null)
            {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }
        }

        public GameEntity Owner { get; set; }

        public void AdvanceSimulation(ParkState state)
        {
            _searchForPartners = true;
        }

        public void UpdateSimulation()
        {
            // The living place is read each update through the EmployeeLivingPlaceModule on the
            // same entity.
            BuildingDataProvider livingPlace = Owner.GetModule<EmployeeLivingPlaceModule>().GetLivingPlace();
            // Not in a couple means no living place, an empty couple, or a couple without this
            // employee.
            if (livingPlace == null || livingPlace.Data.FamilyInfo.Couple.Count == 0 ||
                !livingPlace.Data.FamilyInfo.Couple.Contains(_employee.Id))
            {
                // Outside a couple the pin follows NeedsPartnerAgeReached; inside one it is always
                // hidden.
                if (_employee.Data.NeedsPartnerAgeReached)
                {
                    Owner.GetModule<PinModule>().ShowPin(new PinConfig
                    (
                        "needs_partner",
                        PinBaseType.Speech,
                        float.PositiveInfinity
                    ) { IconName = "icon_needs_partner" });
                }
                else
                {
                    Owner.GetModule<PinModule>().HidePin(new PinConfig
                    (
                        "needs_partner",
                        PinBaseType.Speech,
                        float.PositiveInfinity
                    ) { IconName = "icon_needs_partner" });
                }
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(new PinConfig
                    (
                        "needs_partner",
                        PinBaseType.Speech,
                        float.PositiveInfinity
                    ) { IconName = "icon_needs_partner" });
            }
        }

        /// <summary>
        /// Applies the same couple test as UpdateSimulation but to any employee, read through that
        /// employee's own EmployeeLivingPlaceModule, and is true only if partner age is reached
        /// too. Example: an employee of partner age who lives with parents forming the couple
        /// counts as single.
        /// </summary>
        private bool IsSingle(EmployeeDataProvider employee)
        {
            EmployeeLivingPlaceModule employeeLivingPlace = employee.Owner.GetModule<EmployeeLivingPlaceModule>();
            return employee.Data.NeedsPartnerAgeReached &&
                    (employeeLivingPlace.GetLivingPlace() == null ||
                    employeeLivingPlace.GetLivingPlace().Data.FamilyInfo.Couple.Count == 0 ||
                    !employeeLivingPlace.GetLivingPlace().Data.FamilyInfo.Couple.Contains(employee.Data.Id));
        }

        /// <summary>
        /// Decides on this module's employee, not the argument; the hint is shown or hidden on each
        /// selection.
        /// </summary>
        public void EmployeeSelected(EmployeeDataProvider employee)
        {
            if (IsSingle(_employee))
            {
                _messageBus.Publish(
                    new ShowHintMessage(this, new HintConfig("employee_partner_needed",
                                                             Loca.Get("hint_employee_partner_needed", "name", _employee.Data.Name.ToString()),
                                                             "icon_needs_partner",
                                                             false)));
            }
            else
            {
                _messageBus.Publish(new HideHintMessage(this, "employee_partner_needed"));
            }
        }

        public void EmployeeDeselected(EmployeeDataProvider employee)
        {
            _messageBus.Publish(new HideHintMessage(this, "employee_partner_needed"));
        }

        public void EmployeePartnerPopUp(VOFamilyInfo familyInfo)
        {
            if (_partnerConfig == null)
            {
                NotificationButton[] btns = new NotificationButton[] {new NotificationButton(Loca.Get("alert_button_ok"))};
                // The family info is wrapped in the notification data shown by
                // EmployeePartnerNotification with one OK button.
                EmployeePartnerNotificationData data = new EmployeePartnerNotificationData(familyInfo);
                _partnerConfig = new NotificationConfig(typeof(EmployeePartnerNotification), btns, data);
                _messageBus.Publish(new ShowPopupMessage(this, _partnerConfig));
            }
        }

        /// <summary>
        /// Searches the own instance's buildings and returns the first whose FamilyInfo exists with
        /// an empty Couple list, or null when none does. Buildings without a BuildingDataProvider
        /// or FamilyInfo are skipped.
        /// </summary>
        public BuildingDataProvider GetUnassignedBuilding()
        {
            var buildings = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);
            List<BuildingDataProvider> single = new List<BuildingDataProvider>();
            foreach (var building in buildings)
            {
                var module = building.GetModule<BuildingDataProvider>();
                if (module != null && module.Data.FamilyInfo != null && module.Data.FamilyInfo.Couple.Count == 0)
                {
                    single.Add(module);
                }
            }
            return single.FirstOrDefault();
        }
    }
}

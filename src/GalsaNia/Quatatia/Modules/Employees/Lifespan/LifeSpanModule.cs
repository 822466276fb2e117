/*
 * Ages one employee on each simulation step and reacts when the age reaches a new life phase. When
 * the phase changes, UpdateSimulation first snapshots the current entity as a hidden clone and may
 * move an adult out of the family home. It then swaps the body parts, publishes
 * LifePhaseChangedMessage and, two seconds later, shows a popup comparing the clone with the
 * updated employee. The clone is handed to the notification data, and the popup destroys it when
 * it closes. For the "base" component the module also supplies a skin name built from gender and
 * phase.
 */
using System.Collections;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Living;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Lifespan
{
    public class LifeSpanModule : IGameEntityModule, ISimulationListener, ISpriteNameProvider
    {
        protected IMessageBus _messageBus;
        public IEmployeeManager EmployeeManager;
        private GameObject _oldEmployee;

        public LifeSpanModule(IEmployee employee, IMessageBus bus)
        {
            Employee = employee;
            _messageBus = bus;
            EmployeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
        }

        public GameEntity Owner { get; set; }

        public IEmployee Employee { get; private set; }

        public void AdvanceSimulation(ParkState state)
        {
            // External workers without a living place do not age; any other employee gains
            // state.EmployeeAgeGain per step.
            if (Employee.LivingPlaceId == null && Employee.WorkerType == WorkerType.External) return;

            Employee.Age += state.EmployeeAgeGain;
        }

        public void UpdateSimulation()
        {
            if (Employee.IsWorking) return;
            // Phase changes are only applied when IsOwn is true on the instance manager, and never
            // while the employee is working.
            if (!ServiceLocator.Instance.GetService<IInstanceManager>().IsOwn) return;
            uint lifePhase = LifePhase.GetLifePhase(Employee.Age);
            if (Employee.LifePhase != lifePhase)
            {
                Employee.LifePhase = lifePhase;
                // The clone must be taken before ChangeEmployeePartsCommand runs, so it still
                // shows the previous phase's look.
                CloneEntity();
                //if employee is LifePhase3 and has left the family living place, delete employee id from living place
                if (lifePhase == 3 && Owner.GetModule<EmployeeLivingPlaceModule>().GetLivingPlace() != null)
                {
                    LivingPlaceModule livingPlaceModule = Owner.GetModule<EmployeeLivingPlaceModule>().GetLivingPlace().Owner.GetModule<LivingPlaceModule>();

                    // A phase-3 employee leaves the home only if the home has a couple or more
                    // than one adult; leaving clears both the family's employee entry and
                    // LivingPlaceId.
                    if (Owner.GetModule<EmployeeLivingPlaceModule>().GetLivingPlace().Data.FamilyInfo.Couple.Count > 0 ||
                        livingPlaceModule.AdultsInLivingPlace().Count() > 1)
                    {
                        Owner.GetModule<EmployeeLivingPlaceModule>().GetLivingPlace().Data.FamilyInfo.Employees.Remove(Employee.Id);
                        Employee.LivingPlaceId = null;
                    }
                }

                ChangeEmployeePartsCommand changeEmployeePartsCommand = new ChangeEmployeePartsCommand(Employee, Owner);
                changeEmployeePartsCommand.Execute();

                _messageBus.Publish(new LifePhaseChangedMessage(this, Employee));

                // The popup is skipped once Age exceeds LifeSpan.
                if (Employee.Age <= Employee.LifeSpan)
                    ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(ShowPopUpDelayed());
            }
        }

        public bool ProvidesSkinNameForComponent(GameObjectComponentRef def)
        {
            return def.id == "base";
        }

        public string GetSkinNameForComponent(GameObjectComponentRef def)
        {
            // Example: a female employee in phase 2 yields "femaleLifePhase2".
            return (Employee.Gender == Gender.Male ? "male" : "female") + "LifePhase" + Employee.LifePhase;
        }

        public void CloneEntity()
        {
            // The clone is placed at y 100 and turned 180 degrees about Y, then deactivated until
            // the notification shows it.
            _oldEmployee = EntityCloner.Clone(Employee.Id, EmployeeManager.GetEmployeeEntity(Employee), new Vector3(0f, 100f, 0f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));
            _oldEmployee.SetActive(false);
        }

        public void ShowNotification()
        {
            NotificationButton[] btns = new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok")) };
            var data = new LifePhaseChangedNotifictionData(_oldEmployee, Employee);
            var config = new NotificationConfig(typeof (LifePhaseChangedNotification), btns, data);
            _messageBus.Publish(new ShowPopupMessage(this, config));
        }

        protected virtual IEnumerator ShowPopUpDelayed()
        {
            yield return new WaitForSeconds(2f);
            ShowNotification();
        }
    }
}

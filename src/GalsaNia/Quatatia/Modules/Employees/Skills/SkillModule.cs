/*
 * Ties an employee's skills to the park. It shows an arrow pin over the employee while experience
 * points wait, opens the skill popup when that pin is pressed, and applies the popup's choices
 * through ImproveSkillsCommand. It also turns skills on or off as the employee joins or leaves a
 * working place. The constructor subscribes to experience changes and Dispose ends that
 * subscription. Owner must be set before UpdateSimulation or the pin handlers run, since they
 * reach its PinModule.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees.Skills.Scripts;
using GalsaNia.Quatatia.Modules.Experience;
using GalsaNia.Quatatia.Modules.Experience.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using System;

namespace GalsaNia.Quatatia.Modules.Employees.Skills
{
    public class SkillModule : IGameEntityModule, IPinActionHandler, ISimulationListener, IDisposable
    {
        #region Private fields

        private EmployeeDataProvider _employee;
        private IMessageBus _bus;
        private PinConfig _experiencePin;
        private MessageSubscriptionToken _token;

        #endregion

        #region Constructors

        public SkillModule(EmployeeDataProvider employee, IMessageBus bus)
        {
            _employee = employee;
            _bus = bus;
            // One pin config is reused for every show and hide; with RemoveOnClick off, the pin
            // stays after a press and is hidden only when points run out.
            _experiencePin = new PinConfig("icon_arrow", PinBaseType.Info, float.PositiveInfinity);
            _experiencePin.RemoveOnClick = false;

            // Kept so Dispose can unsubscribe; until then, the bus keeps calling this module.
            _token = _bus.Subscribe<ExperienceChangedMessage>(OnExperienceChanged);
        }

        #endregion

        #region Properties

        public GameEntity Owner { get; set; }

        #endregion

        #region Public functions

        public void Dispose()
        {
            if (_token != null)
            {
                _token.Dispose();
                _token = null;
            }
        }

        #endregion

        #region Private functions

        private void OnExperienceChanged(ExperienceChangedMessage message)
        {
            // Only messages for this module's own entity count, and only a rise in points shows
            // the pin; hiding is left to UpdateSimulation and ImproveSkills.
            if (message.Owner == this.Owner)
            {
                if (message.OldValue.Points < message.NewValue.Points)
                {
                    Owner.GetModule<PinModule>().ShowPin(_experiencePin);
                }
            }
        }



        #endregion
        
        #region ISimulationListener implementation

        public void AdvanceSimulation(ParkState state)
        {

        }

        public void UpdateSimulation()
        {
            // The pin shows while points remain and Age is below LifeSpan, and is hidden at zero
            // points; if points remain but Age has reached LifeSpan, the pin is left as it was.
            if(_employee.Data.Experience.Points > 0)
            {
                if(_employee.Data.Age < _employee.Data.LifeSpan)
                {
                    Owner.GetModule<PinModule>().ShowPin(_experiencePin);
                }
            }
            else
                Owner.GetModule<PinModule>().HidePin(_experiencePin);
        }

        public void ShowSkillPopup()
        {
            // Offers every skill template, with ImproveSkills as the confirm handler; the popup
            // appears through whatever handles ShowPopupMessage on the bus.
            NotificationConfig config = new NotificationConfig(typeof(ChooseSkillNotification),
                new NotificationButton[] {
                    new ChooseSkillNotificationButton(Loca.Get("alert_button_confirm"), ImproveSkills)
                }, new ChooseSkillNotificationData()
                {
                    Content = string.Empty,
                    Employee = _employee.Data,
                    SkillTemplates = ServiceLocator.Instance.GetService<IEmployeeManager>().GetSkillTemplates(),
                });

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        private void ImproveSkills(INotification notification)
        {
            ChooseSkillNotification skillNotification = notification as ChooseSkillNotification;
            // Nothing is applied when no point was spent; otherwise the changed copies and the
            // spent count, cast to uint, go to ImproveSkillsCommand, and the pin then follows the
            // points left afterwards.
            if (skillNotification.UsedPointsAmount > 0)
            {
                ImproveSkillsCommand command = new ImproveSkillsCommand(skillNotification.GetChangedSkills(), _employee, (uint)skillNotification.UsedPointsAmount);
                command.Execute();
            }

            if (_employee.Data.Experience.Points > 0)
            {
                Owner.GetModule<PinModule>().ShowPin(_experiencePin);
            }
            else
                Owner.GetModule<PinModule>().HidePin(_experiencePin);
        }
        #endregion

        #region Employee assignment

        public void EmployeeAssigned(IWorkingPlace workingPlace)
        {
            foreach (ISkill skill in _employee.Data.Skills)
            {
                // Only skills whose skill_type the working place template lists are activated, and
                // a template without a list activates none; BaseSkill.ActivateSkill throws if the
                // place is not of the skill's type.
                if (workingPlace.WorkingPlaceTemplate.ValidSkills != null && workingPlace.WorkingPlaceTemplate.ValidSkills.Contains(skill.Template.skill_type))
                {
                    skill.ActivateSkill(workingPlace, _employee.Data);
                }
            }
        }

        public void EmployeeUnassigned(IWorkingPlace workingPlace)
        {
            foreach (ISkill skill in _employee.Data.Skills)
            {
                // Uses the same filter as EmployeeAssigned, so each skill activated there is
                // deactivated here.
                if (workingPlace.WorkingPlaceTemplate.ValidSkills != null && workingPlace.WorkingPlaceTemplate.ValidSkills.Contains(skill.Template.skill_type))
                {
                    skill.DeactivateSkill(workingPlace, _employee.Data);
                }
            }
        }
        #endregion

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Only the arrow pin opens the popup; other pin types are ignored.
            if(pinConfig.PinType == "icon_arrow")
            {
                ShowSkillPopup();
            }
        }
    }
}

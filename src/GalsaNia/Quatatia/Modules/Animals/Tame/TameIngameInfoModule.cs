/*
 * Accelerate panel for an animal's taming job, showing the tame module's completion time under a
 * farming icon. Accelerate prices the remaining tame time and, after the player confirms, executes
 * an AccelerateTameRequest and hides the panel. Cancel unassigns the employees still working on an
 * unfinished tame job.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using Alvario;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;


namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class TameIngameInfoModule : AccelerateIngameInfoModule
    {
        private TameModule _tameModule;
        private IMessageBus _messageBus;
        private IPaymentManager _paymentManager;
        private AnimalDataProvider _animal;


        public TameIngameInfoModule(AnimalDataProvider animal, TameModule tameModule, IMessageBus messageBus, IPaymentManager paymentManager)
            : base(messageBus)
        {
            _tameModule = tameModule;
            _animal = animal;
            _messageBus = messageBus;
            _paymentManager = paymentManager;
        }

        /// <summary>
        /// Used as the entity in the HideIngameInfoMessage sent after accelerating or cancelling.
        /// </summary>
        public GameEntity Owner
        {
            get;
            set;
        }

        public override EpochTime CompletionTime
        {
            get
            {
                return _tameModule.CompletionTime;
            }
        }

        public override string Icon
        {
            get
            {
                return "skills/farming_stocks";
            }
        }

        public override void Accelerate()
        {
            // Full tame time after the work bonus, rounded up: a bonus of 2 with a template
            // duration of 100 gives ceil(50) = 50.
            int hMaxDuration = (int)Mathf.Ceil(1.0f / _animal.Data.WorkBonus * _animal.Template.TameInfo.duration);
            // Elapsed part of that time, never below zero and 0 when no completion time is set;
            // with 50 in total and 20 seconds remaining it is 30.
            int completedDuration = (_tameModule.CompletionTime == null) ? 0 : System.Math.Max((hMaxDuration - ((int)_tameModule.CompletionTime.GetRemainingSeconds())), 0);
            VOPrice price = _paymentManager.GetCompletionPrice(_animal.Template.TameInfo, completedDuration, hMaxDuration, 1) as VOPrice;

            
            AccelerateTameRequest request = new AccelerateTameRequest(price, _animal);
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"),
                                          Loca.Get("popup_accelerate_tame_content"),
                                          OnConfirmed: delegate(INotification n)
                            {
                                _paymentManager.ExecuteRequest(request);
                                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner, true));
                            }
            );
        }

        public override void Cancel()
        {
            if (_animal.Data.CompletionTime.GetRemainingSeconds() > 0)
            {
                // First expects an assignment module on the entity whose WorkingPlace is this tame
                // module and throws if there is none.
                WorkingPlaceAssignmentModule assignmentToCancel = _tameModule.Owner.GetModules<WorkingPlaceAssignmentModule>().First((e) => e.WorkingPlace == _tameModule);
                IEnumerable<EmployeeDataProvider> assignedEmployees = assignmentToCancel.CurrentAssignedEmployees;
                foreach (var e in assignedEmployees)
                {
                    // Each employee is checked against its own current assignment's timer, and a
                    // hide message is published once for each employee unassigned.
                    if (e.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0)//Only call Unassign if Job is not completed yet.
                    {
                        UnassignEmployeeCommand unassignCmd = new UnassignEmployeeCommand(e.CurrentAssignment, e);
                        unassignCmd.Execute();

                        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner, true));
                    }
                }
            }
        }

    }
}

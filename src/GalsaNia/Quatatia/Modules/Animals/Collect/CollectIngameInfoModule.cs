/*
 * Drives the accelerate panel for an animal's running collect, with CompletionTime forwarded from
 * the collect module. Accelerate prices the remaining time and, after confirmation, executes a
 * paid request and hides the panel. Cancel unassigns the employees still working on the collect.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using Alvario;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Animals.Collect
{
    public class CollectIngameInfoModule : AccelerateIngameInfoModule
    {
        private AnimalCollectModule _collectModule;
        private IMessageBus _messageBus;
        private IPaymentManager _paymentManager;
        private AnimalDataProvider _animal;

        public CollectIngameInfoModule(AnimalDataProvider animal, AnimalCollectModule collectModule, IMessageBus messageBus, IPaymentManager paymentManager) : base(messageBus)
        {
            _collectModule = collectModule;
            _animal = animal;
            _messageBus = messageBus;
            _paymentManager = paymentManager;
        }

        public GameEntity Owner { get; set; }

        public override EpochTime CompletionTime { get { return _collectModule.CompletionTime; } }

        public override string Icon { get { return "skills/farming_stocks"; } }

        public override void Accelerate()
        {
            // Base time is the option's duration divided by WorkBonus and rounded up; for example,
            // duration 600 with WorkBonus 2 gives 300 seconds.
            var baseTime = Mathf.CeilToInt(1 / _animal.Data.WorkBonus * WorkingOption.GetDuration(_animal.Template.CollectInfo.Duration, _animal.Data.WorkingOption));
            // Progress already made, clamped at zero: with 300 seconds of base time and 120
            // remaining it is 180, and with no running collect it is 0.
            var targetProgress = _collectModule.CompletionTime == null ? 0 : Math.Max(baseTime - (int)_collectModule.CompletionTime.GetRemainingSeconds(), 0);
            // The working option factor is truncated to int for pricing, so 1.5 is passed as 1.
            var vOPrice = _paymentManager.GetCompletionPrice(_animal.Template.CollectInfo, targetProgress, baseTime, (int)WorkingOption.GetFactor(_collectModule.WorkingPlaceData.WorkingOption)) as VOPrice;

            var request = new AccelerateCollectRequest(vOPrice, _animal);
            // The request only runs in the confirmation callback; declining leaves the panel open.
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_collect_content"), (INotification arg) =>
            {
                _paymentManager.ExecuteRequest(request);
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner));
            });
        }

        public override void Cancel()
        {
            // Cancelling does nothing once the collect time has run out, so a finished collect
            // stays collectable.
            if (_animal.Data.CompletionTime.GetRemainingSeconds() > 0)
            {
                // First expects an assignment module bound to this collect module and throws if
                // there is none.
                var assignmentModule = _collectModule.Owner.GetModules<WorkingPlaceAssignmentModule>().First((WorkingPlaceAssignmentModule e) =>
                {
                    return e.WorkingPlace == _collectModule;
                });
                var employees = assignmentModule.CurrentAssignedEmployees;
                foreach (EmployeeDataProvider employee in employees)
                {
                    // Each employee is checked against their own assignment's completion time, and
                    // only those still counting are unassigned.
                    if (employee.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0)
                    {
                        var cmd = new UnassignEmployeeCommand(employee.CurrentAssignment, employee);
                        cmd.Execute();
                        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner));
                    }
                }
            }
        }
    }
}

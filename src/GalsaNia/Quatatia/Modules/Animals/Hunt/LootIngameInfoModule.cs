/*
 * Drives the in-game info panel for an animal's loot job: it reports the remaining time and the
 * icon, and it offers accelerate and cancel actions. Time comes straight from the LootProvider.
 * Acceleration prices the remaining work through the payment manager and asks the player to
 * confirm before paying. Cancelling unassigns the employees still working on that loot job. Both
 * actions publish a HideIngameInfoMessage for the accelerate panel of Owner, so Owner must be set
 * before either one runs.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using Alvario;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class LootIngameInfoModule : AccelerateIngameInfoModule
    {
        private LootProvider            _lootProvider;
        private IMessageBus             _messageBus;
        private IPaymentManager _paymentManager;
        private AnimalDataProvider _animal;

        public LootIngameInfoModule (AnimalDataProvider animal, LootProvider lootProvider, IMessageBus messageBus, IPaymentManager paymentManager) : base(messageBus)
        {
            _lootProvider   = lootProvider;
            _animal       = animal;
            _messageBus     = messageBus;
            _paymentManager = paymentManager;
        }

        public GameEntity Owner { get; set; }

        /// <summary>
        /// Null whenever the animal's current job is not loot, because the provider only exposes
        /// the animal's completion time during a loot job.
        /// </summary>
        public override EpochTime CompletionTime
        {
            get { return _lootProvider.CompletionTime; }
        }

        public override string Icon
        {
            get
            {
                return "skills/hunting_weapons";
            }
        }

        public override void Accelerate()
        {
            // Full job length in seconds is the loot duration scaled by the inverse work bonus and
            // by the working option's duration factor, with that factor truncated to an integer
            // first. For example, LootDuration 600, WorkBonus 2 and factor 1 give ceil(0.5 * 600 *
            // 1) = 300.
            var fullDuration = Mathf.Ceil((1.0f / _animal.Data.WorkBonus)*_animal.Template.LootInfo.LootDuration*(int)_lootProvider.WorkingPlaceData.WorkingOption.GetDurationFactor());
            var workControlDuration = _lootProvider.CompletionTime.GetRemainingSeconds();
            // Seconds already worked, clamped at zero; with 300 full seconds and 120 remaining
            // this is 180.
            int workedDuration = _lootProvider.CompletionTime == null? 0 :Math.Max((int)fullDuration - (int)_lootProvider.CompletionTime.GetRemainingSeconds(), 0);

            var price = _paymentManager.GetCompletionPrice(_animal.Template.LootInfo, workedDuration, (int)fullDuration, (int)_lootProvider.WorkingPlaceData.WorkingOption.GetFactor()) as VOPrice;
            var request = new AccelerateLootRequest(price, _animal);
            // Payment and hiding the panel happen only inside the confirmation callback, so
            // dismissing the popup leaves the job untouched.
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"),
                Loca.Get("popup_accelerate_loot_content"), _ =>
                {
                    _paymentManager.ExecuteRequest(request);
                    _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner));
                },
                null);
        }

        public override void Cancel()
        {
            if (_animal.Data.CompletionTime.GetRemainingSeconds() > 0)
            {
                // First throws InvalidOperationException if the owner has no assignment module
                // bound to this loot provider.
                var assignmentWorker = _lootProvider.Owner.GetModules<WorkingPlaceAssignmentModule>().First(e => e.WorkingPlace == _lootProvider);
                var employeeDataProviders = assignmentWorker.CurrentAssignedEmployees;
                foreach (var employee in employeeDataProviders) {
                    // Only employees whose workplace still has time left are unassigned, and a
                    // hide message is published for each one.
                    if (employee.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0) {
                        var cmd = new UnassignEmployeeCommand(employee.CurrentAssignment, employee);
                        cmd.Execute();
                        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(GalsaNia.Quatatia.Modules.Info.Scripts.AccelerateIngameInfo), Owner));
                    }
                }
            }
        }
    }
}

/*
 * Drives the accelerate panel of a material supplier. It reads the completion time and icon from
 * the data provider, prices finishing the work at once in premium currency, and cancels work by
 * clearing potions and unassigning employees.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Hunt;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.WorkingOptions;
using GalsaNia.Quatatia.Modules.Info;
using GalsaNia.Quatatia.Modules.Info.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.MaterialSupplier.Commands;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Park.MaterialSupplier
{
    public class MaterialSupplierIngameInfoModule : AccelerateIngameInfoModule
    {
        private readonly MaterialSupplierDataProvider _dataProvider;
        private readonly IMessageBus _messageBus;
        private readonly IPaymentManager _paymentManager;

        public MaterialSupplierIngameInfoModule(MaterialSupplierDataProvider dataProvider,
            IMessageBus messageBus, IPaymentManager paymentManager) : base(messageBus)
        {
            _dataProvider = dataProvider;
            _messageBus = messageBus;
            _paymentManager = paymentManager;
        }

        public override EpochTime CompletionTime
        {
            get { return _dataProvider.CompletionTime; }
        }

        public override string Icon
        {
            // Uses the first product's skin, so the template needs at least one product with a
            // linked template.
            get { return _dataProvider.Template.Products.First().ProductTemplate.Skin; }
        }

        public override void Accelerate()
        {
            // The full duration is quarry duration times quarries left, passed through the working
            // option, divided by WorkBonus and rounded up. For example, 30 times 4 is 120, and
            // with the option leaving it unchanged and a bonus of 2 it becomes 60. The next value
            // is that duration minus the seconds still remaining, never below 0, and 0 when no
            // work is running; with 20 seconds left it is 40.
            int completionTime = _dataProvider.Template.QuarryDuration * _dataProvider.Data.quarries_left;
            completionTime = (int)Mathf.Ceil((1 / _dataProvider.Data.WorkBonus) * WorkingOption.GetDuration(completionTime, _dataProvider.Data.WorkingOption));
            int expectedRemainingSeconds = _dataProvider.Data.CompletionTime == null ? 0 : Math.Max(completionTime - (int)_dataProvider.Data.CompletionTime.GetRemainingSeconds(), 0);
            var price = new VOPrice(0, Currency.Premium);
            foreach (var loot in _dataProvider.Template.Products)
            {
                // Each product adds its own completion price for its loot amount times quarries
                // left times the working option factor cast to an int.
                int amount = loot.amount * _dataProvider.Data.quarries_left *
                             (int)WorkingOption.GetFactor(_dataProvider.Data.WorkingOption);
                price.Amount += _paymentManager.GetCompletionPrice(loot.ProductTemplate, expectedRemainingSeconds, completionTime, amount).Amount;
            }
            var request = new AccelerateHarvestRequest(price, _dataProvider);

            // The payment and the hiding of the info only happen once the player confirms the
            // popup.
            request.ShowConfirmationPopup(Loca.Get("popup_accelerate_title"), Loca.Get("popup_accelerate_harvest_content"), delegate (INotification _) {
                _paymentManager.ExecuteRequest(request);
                _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner, true));
            });

        }

        public override void Cancel()
        {
            // Clearing the potion ids lets CheckPotionParticleEffect remove the potion effect on
            // the next simulation update.
            _dataProvider.PotionIds = null;

            if (_dataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>().WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 0)
            {
                var assigmentModules = _dataProvider.Owner.GetModule<WorkingPlaceAssignmentModule>().CurrentAssignedEmployees;
                foreach (EmployeeDataProvider e in assigmentModules)
                {
                    // Only employees whose assignment has more than one second left are
                    // unassigned, and the info is hidden for each of them.
                    if (e.CurrentAssignment.WorkingPlace.WorkingPlaceData.CompletionTime.GetRemainingSeconds() > 1)
                    {
                        var unassignCommand = new Modules.Employees.Commands.UnassignEmployeeCommand(e.CurrentAssignment, e);
                        unassignCommand.Execute();
                        _messageBus.Publish(new HideIngameInfoMessage(this, typeof(AccelerateIngameInfo), Owner, true));
                    }
                }
            }
        }
    }
}

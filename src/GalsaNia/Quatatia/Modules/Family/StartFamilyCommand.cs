/*
 * Records a set of employees as a building's couple and plays the matching effects. The base
 * command's execution runs first. Then the building's family info is reset: the baby count goes to
 * zero and the couple list is replaced by the employee ids in enumeration order. Adding the
 * command publishes a FamilyStartedMessage. The effect coroutine plays a burst at the building,
 * waits 0.8 seconds, and then makes each employee cheer and shows a love effect on each.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Family
{
    public class StartFamilyCommand : AssignToLivingPlaceCommand
    {
        public StartFamilyCommand(IEnumerable<EmployeeDataProvider> employees, BuildingDataProvider building)
            : base(employees, building)  {}

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            _building.Data.FamilyInfo.BabyCount = 0;

            // Clearing before adding stops the list from growing over repeated executions. Order
            // matters because EmployeePartnerNotificationData treats index 0 as Male and index 1
            // as Female.
            _building.Data.FamilyInfo.Couple.Clear();
            _employees.ToList().ForEach(e => _building.Data.FamilyInfo.Couple.Add(e.Id));
        }

        protected override void OnCommandAdded()
        {
            base.OnCommandAdded();

            _messageBus.Publish(new FamilyStartedMessage(this));
        }

        protected override IEnumerator PlayExecutionEffects()
        {
            var rend = (_building.Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject;
            // The origin is the fallback position used when rend is null.
            Vector3 objectPosition = new Vector3(0, 0, 0);

            if (rend != null)
            {
                objectPosition = rend.transform.position;
            }

            ParticleVisualEffect effect = new ParticleVisualEffect(
               objectPosition,
                new Vector3(0, 1, 0),
                "ManaStrikeExplosion"
            );

            _messageBus.Publish(new EffectMessage(this, effect));

            // The employee effects start 0.8 seconds after the building burst is published.
            yield return new WaitForSeconds(0.8f);

            foreach (EmployeeDataProvider emp in _employees)
            {
                emp.PlayHappy();

                // Each love effect is placed at that employee's prefab position. Its second vector
                // is (0, 1.5, 0), against (0, 1, 0) for the building effect.
                var effect2 = new ParticleVisualEffect(
                   ((emp.Owner.Renderer as MeshRenderModule).PrefabInstance.gameObject.transform.position),
                   new Vector3(0, 1.5f, 0),
                    "LoveEffect"
                );

                _messageBus.Publish(new EffectMessage(this, effect2));
            }
        }

        public override string CommandName
        {
            get { return "startFamily"; }
        }
    }
}

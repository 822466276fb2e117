/*
 * Notification pin that switches between an unassigned and an assigned sprite while the player is
 * assigning employees. Awake caches the two sprites. OnEnable resets the pin to the unassigned
 * sprite and refreshes it at once if the current input mode is employee assignment with an
 * employee already selected. The selected and deselected message handlers then re-run Refresh or
 * reset the sprite. Refresh asks each working-place assignment module on the pin provider's entity
 * whether it could accept the employee.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Jobs;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Pins
{
    internal class MissingWorkerPin : Pin
    {
        private IMessageBus _messageBus;
        private Sprite _workerMissingSprite;
        private Sprite _workerAvailableSprite;

        public void Awake()
        {
            base.Awake();
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            _workerMissingSprite = IconUtils.GetIcon("pin_notification_unassigned");
            _workerAvailableSprite = IconUtils.GetIcon("pin_notification_assigned");
        }

        void OnEnable()
        {
            BaseImage.sprite = _workerMissingSprite;
            EmployeeAssignmentInputMode inputMode = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Core.Game.Input.IInputManager>().GetCurrentInputMode() as EmployeeAssignmentInputMode;
            if (inputMode != null && inputMode.SelectedEmployee != null)
            {
                Refresh(inputMode.SelectedEmployee);
            }
        }

        public void OnEmployeeSelected(EmployeeSelectedMessage msg)
        {
            Refresh(msg.Employee);
        }

        public void Refresh(EmployeeDataProvider employee)
        {
            // A null employee, config, provider or entity falls through to the unassigned sprite.
            if (employee != null && Config != null && Config.PinProvider != null && Config.PinProvider.Entity != null)
            {
                GalsaNia.Core.Game.Entities.GameEntity parentEntity = Config.PinProvider.Entity;

                // Is entity a worker target?
                if (parentEntity.HasModule<GalsaNia.Quatatia.Modules.Employees.WorkingPlaceAssignmentModule>())
                {
                    var modules = parentEntity.GetModules<WorkingPlaceAssignmentModule>();
                    foreach (var module in modules)
                    {
                        HasJobResultType type = module.CouldAccept(employee);
                        
                        // The first module whose answer is not one of these four results switches
                        // the pin to the assigned sprite and ends the search. For example, if one
                        // module answers TooManyWorkers and the next answers any other result, the
                        // second module decides.
                        if (type!= HasJobResultType.MissingTool  
                            && type != HasJobResultType.TooManyWorkers 
                            && type != HasJobResultType.WrongLifePhase 
                            && type != HasJobResultType.None)
                        {
                            BaseImage.sprite = _workerAvailableSprite;

                            return;
                        }
                    }
                }
            }

            BaseImage.sprite = _workerMissingSprite;
        }

        public void OnEmployeeDeselected(EmployeeDeselectedMessage msg)
        {
            BaseImage.sprite = _workerMissingSprite;
        }
    }
}

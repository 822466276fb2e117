/*
 * Behaviour job that plays the assignment's worker activity in place. Start switches the working
 * place renderer to a "working" state when one exists, initialises slave animations, and turns the
 * employee toward the barycenter of the working place's occupied cells. While running, it listens
 * for "staging" animation events to attach or detach the first inventory tool matching the working
 * place's activity types. The listener is removed in Stop, when DoneForced is set true, or when
 * Update finds the employee no longer working; that last case also ends the job.
 */
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Employees.Inventory;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeWorkAnimationJob : IBehaviourJob
    {
        private readonly EmployeeDataProvider _employee;
        private bool _done;
        private AttachmentModule _attachement;
        private AnimationModule _animation;
        private IEquipmentTemplate _equipment;
        private bool _doneForced;

        public EmployeeWorkAnimationJob(EmployeeDataProvider employee)
        {
            _employee = employee;

            JobStarted = false;

            _attachement = employee.Owner.GetModule<AttachmentModule>();
            _animation = employee.Owner.GetModule<AnimationModule>();
        }

        public string ForcedNextAnimation { get; set; }
        public bool JobStarted { get; set; }
        public bool DoneForced
        {
            get { return _doneForced; }
            set
            {
                // Setting DoneForced to true drops the staging listener at once, so no tool attach
                // or detach runs after the job is forced to end.
                if (value)
                {
                    _animation.UnRegisterEventListener("staging", OnStagingAnimationEvent);
                }
                _doneForced = value;
            }
        }

        private IActorController _animator;

        public virtual void Start(GameEntity entity, IActorController animator)
        {
            _animator = animator;

            _animation.RegisterEventListener("staging", OnStagingAnimationEvent);

            if (_employee.CurrentAssignment.Owner.Renderer.HasState("working"))
            {
                _employee.CurrentAssignment.Owner.Renderer.State = "working";
            }

            _employee.CurrentAssignment.InitializeSlaveAnimations();

            float x;
            float y;
            _employee.CurrentAssignment.Owner.Spatial.OccupiedCells.CalcBarycenter(out x, out y);
            // Grid Y maps to negative world z, so the barycenter becomes a world point the
            // employee looks at.
            var target = new Vector3(x, 0, -y);
            animator.SetLookAtPosition(target, 0);

            // When the worker activity completes normally, OnAnimComplete switches to
            // "groundTake_idles"; any other result leaves the animation untouched.
            animator.SetActivity(_employee.CurrentAssignment.WorkerActivity, OnAnimComplete);
            JobStarted = true;

            Vector3 toTarget = target - _animator.GetPosition();
            Quaternion q = Quaternion.LookRotation(toTarget.normalized, Vector3.up);
            // The rotation is forced immediately so the employee faces the working place from the
            // first frame.
            _animator.ForceRotation(q);
        }

        private void OnAnimComplete(CallbackResult result)
        {
            if (result.AnimResult == AnimationResult.Complete)
            {
                _animator.SetActivity("groundTake_idles");
            }
        }

        /// <summary>
        /// Scans slots in order and returns the template of the first equipped item whose activity
        /// types the working place's ActivityTypes.IsMet accepts; returns null when none matches or
        /// every slot is empty.
        /// </summary>
        public IEquipmentTemplate GetFirstMatchingEquipment()
        {
            foreach (var slot in _employee.Data.Inventory.Slots)
            {
                if (slot.Equipment != null && _employee.CurrentAssignment.WorkingPlace.WorkingPlaceTemplate.ActivityTypes.IsMet(slot.Equipment.Template.ActivityTypes))
                {
                    return slot.Equipment.Template;
                }
            }
            return null;
        }

        private void OnStagingAnimationEvent(Dictionary<string, string> data)
        {
            // The matching tool is looked up again on every event, so inventory changes between
            // events are picked up; with no match, the event is ignored.
            _equipment = GetFirstMatchingEquipment();
            if (_equipment == null)
            {
                return;
            }

            // The event data must carry an "identifier" entry. Only the two tool identifiers
            // attach or detach by the equipment id as a string; any other identifier leaves
            // _equipment set.
            if (data["identifier"] == "attach_working_tool")
            {
                _attachement.Attach((string)_equipment.Id);
                _equipment = null;
            }
            else if (data["identifier"] == "detach_working_tool")
            {
                _attachement.Detach((string)_equipment.Id);
                _equipment = null;
            }
        }

        public virtual void Stop(GameEntity entity, IActorController animator)
        {
            _animation.UnRegisterEventListener("staging", OnStagingAnimationEvent);
            animator.SetActivity("default");
        }

        public virtual bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done || DoneForced;
        }

        public virtual void Update(GameEntity entity, IActorController animator, float dtime)
        {
            // Returning once done keeps the listener from being unregistered twice.
            if (_done)
            {
                return;
            }

            if (!_employee.IsWorking)
            {
                _animation.UnRegisterEventListener("staging", OnStagingAnimationEvent);
                _done = true;
            }
        }

        public Vector3 GetJobDirection()
        {
            return Vector3.zero;
        }
    }
}

/*
 * Drives one employee's hunt of an animal. On the player's own instance, Start paths the employee
 * toward the animal and attaches the first inventory equipment that fits the hunt's activity
 * types. Update keeps the entity's cell in step with the animator and re-paths when a path ended
 * out of range; within weapon range it calls Hunt. Hunt plays an equipment-specific animation and
 * waits for its "staging" event. That event throws a projectile or fires the bow, then runs
 * ExecuteHuntCommand either directly or through the Kill coroutine; a 120-second timer kills
 * manually if that has not happened. On other instances the job only sets _hunting, so Update
 * returns at once.
 */
using Algorithms;
using GalsaNia.Animations;
using GalsaNia.Assets.Scripts.Actors;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using Galsania.Quatatia.Helper.Assets;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using GalsaNia.Quatatia.Modules.Items.Equipment.Weapons;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using Alvario.Stonies.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Hunt
{
    public class HuntingJob : IBehaviourJob
    {
        private bool _done;
        private EmployeeDataProvider _employee;
        private PathNetwork _pathNetwork;
        private bool _targetReached;
        /// <summary>
        /// True from Hunt until the kill finishes, and from Start onward on instances that are not
        /// the player's own. While it is set, Update does nothing.
        /// </summary>
        private bool _hunting;
        private HuntingTarget _target;
        private AttachmentModule _attachement;
        private AnimationModule _animation;
        private IEquipmentTemplate _equipment;
        /// <summary>
        /// Set once a kill has started, so the 120-second fallback does not run a second
        /// ExecuteHuntCommand.
        /// </summary>
        private bool _killedAnimal;

        /// <summary>
        /// Maps equipment template ids to hunting animations. Ids not listed fall back to
        /// "hunting_spear" in GetAnimationName.
        /// </summary>
        protected readonly Dictionary<string, string> AnimationNames = new Dictionary<string, string>()
        {
            { "product_bow_bone", "hunting_bow" },
            { "product_bow_copper", "hunting_bow" },
            { "product_slingshot", "hunting_slingshot" },
            { "product_poisoned_spear", "hunting_spear" },
            { "product_spear", "hunting_spear" },
            { "product_spear_bone", "hunting_spear" },
            { "product_spear_hardened", "hunting_spear" },
            { "product_spear_thrower", "hunting_spear" },
            { "product_god_spear", "hunting_spear" }
        };

        public bool DoneForced { get; set; }

        public bool JobStarted { get; set; }

        public HuntingJob(EmployeeDataProvider employee, PathNetwork pathNetwork)
        {
            _employee = employee;
            _pathNetwork = pathNetwork;
            _done = false;
            _hunting = false;
            // The target module is taken once from the assignment owner at construction, while the
            // render and cell lookups below read the assignment owner again each time.
            _target = _employee.CurrentAssignment.Owner.GetModule<HuntingTarget>();
            _attachement = employee.Owner.GetModule<AttachmentModule>();
            _animation = employee.Owner.GetModule<AnimationModule>();
        }

        public virtual void Start(GameEntity entity, IActorController animator)
        {
            _killedAnimal = false;

            // Only the player's own instance moves the employee and attaches equipment.
            if (ServiceLocator.Instance.GetService<IInstanceManager>().Current.IsOwn)
            {
                MoveToNextJob(animator);

                List<IEquipmentTemplate> equipments = new List<IEquipmentTemplate>();
                foreach (GalsaNia.Quatatia.Modules.Employees.Inventory.IEmployeeInventorySlot item in _employee.Data.Inventory.Slots)
                {
                    if (item.Equipment != null)
                    {
                        equipments.Add(item.Equipment.Template);
                    }
                }
                // Picks the first inventory item whose activity types meet the hunt's
                // requirements. If none match, _equipment stays null and Update ends the job.
                IEquipmentTemplate equipment = GetFirstMatchingEquipment(_employee.CurrentAssignment.WorkingPlace.WorkingPlaceTemplate.ActivityTypes, equipments);
                if (equipment != null)
                {
                    _equipment = equipment;
                    _attachement.Attach(_equipment.Id, null);
                }

                JobStarted = true;
            }
            else
            {
                _hunting = true;
            }
        }

        public virtual void Stop(GameEntity entity, IActorController animator)
        {
            animator.SetActivity("default");
        }

        /// <summary>
        /// Returns the first template in list order whose activity types meet the requirement, or
        /// null when none does or the list is empty.
        /// </summary>
        public static IEquipmentTemplate GetFirstMatchingEquipment(IEnumerable<ActivityType> required, List<IEquipmentTemplate> equiments)
        {
            foreach (IEquipmentTemplate equipment in equiments)
            {
                if (required.IsMet(equipment.ActivityTypes))
                {
                    return equipment;
                }
            }
            return null;
        }

        public virtual bool IsDone(GameEntity entity, IActorController animator)
        {
            return _done;
        }

        public virtual void Update(GameEntity entity, IActorController animator, float dtime)
        {
            if (_hunting)
            {
                return;
            }

            // A forced finish detaches the held equipment without keeping it, clears it and marks
            // the job done before the return below.
            if (DoneForced && _equipment != null)
            {
                _attachement.Detach(_equipment.Id, true);
                _equipment = null;
                _done = true;
            }

            if (DoneForced)
            {
                return;
            }

            if (_equipment == null)
            {
                animator.StopMove();
                _done = true;
                return;
            }

            // Copies the animator's world position back into the entity's cell. x stays as it is
            // and z is negated, the inverse of the path conversion in MoveToNextJob.
            entity.Spatial.MoveTo(animator.GetPosition().x, -animator.GetPosition().z);

            // Assumes the equipment has weapon extension data. The check compares cell distance to
            // the animal's current cell with the weapon's Range.
            if (entity.Spatial.Cell.Distance(_employee.CurrentAssignment.Owner.Spatial.Cell) < _equipment.GetExtensionData<IWeaponTemplate>().Range)
            {
                Hunt(animator);
            }
            else if (_targetReached == true)
            {
                // The path ended but the animal is still out of range, so a new path to its
                // current cell is computed.
                MoveToNextJob(animator);
            }
        }

        public Vector3 GetJobDirection()
        {
            return Vector3.zero;
        }

        /// <summary>
        /// If either end is blocked for the UnassignedDudes group, it is moved to the next free
        /// cell before FindPath. Each node is prepended as its cell centre, so node (3,4) becomes
        /// (3.5, 0, -4.5). Clearing _targetReached first stops Update from re-pathing again until
        /// this path succeeds.
        /// </summary>
        private void MoveToNextJob(IActorController animator)
        {
            _targetReached = false;
            Cell targetCell = _employee.CurrentAssignment.Owner.Spatial.Cell;
            if (_pathNetwork.IsCellBlocked(targetCell, PathNetwork.PathGroups.UnassignedDudes))
            {
                targetCell = _pathNetwork.GetNextFreeCell(targetCell, PathNetwork.PathGroups.UnassignedDudes);
            }

            Cell startCell = _employee.Owner.Spatial.Cell;
            if (_pathNetwork.IsCellBlocked(startCell, PathNetwork.PathGroups.UnassignedDudes))
            {
                startCell = _pathNetwork.GetNextFreeCell(startCell, PathNetwork.PathGroups.UnassignedDudes);
            }

            List<PathFinderNode> path = _pathNetwork.FindPath(startCell, targetCell, PathNetwork.PathGroups.UnassignedDudes);
            GalsaNia.Assets.Scripts.Actors.Path auxPath = new GalsaNia.Assets.Scripts.Actors.Path();
            foreach (PathFinderNode node in path)
            {
                auxPath.JoinFront(new Vector3(node.X + 0.5f, 0, -(node.Y + 0.5f)));
            }
            if (auxPath.Nodes.Count > 0)
            {
                Vector3 target = auxPath.Nodes[auxPath.Nodes.Count - 1].TargetPosition;
                auxPath.Nodes[auxPath.Nodes.Count - 1].TargetPosition = target;
            }
            animator.MoveOnPath(auxPath, 0, OnJobReached);
        }

        /// <summary>
        /// Only a successful motion sets the flag. Any other result leaves it false, so Update does
        /// not re-path and waits while out of range.
        /// </summary>
        private void OnJobReached(MotionActionResult result)
        {
            if (result == MotionActionResult.Success)
            {
                _targetReached = true;
            }
        }

        /// <summary>
        /// Sets _hunting first so later Updates stop moving or re-pathing. It then faces the
        /// animal's cell and listens for the animation's "staging" event, which performs the kill.
        /// </summary>
        private void Hunt(IActorController animator)
        {
            _hunting = true;
            animator.StopMove();
            animator.SetLookAtPosition(new Vector3(_employee.CurrentAssignment.Owner.Spatial.Cell.X, 0, -_employee.CurrentAssignment.Owner.Spatial.Cell.Y));
            _animation.RegisterEventListener("staging", OnStagingAnimationEvent);

            // Fallback in case the staging event never ends the hunt. KillManually checks
            // _killedAnimal, so after a normal kill it does nothing.
            Bootstrap.Instance.WaitForSeconds(KillManually, 120f);

            animator.PlayAnimation(GetAnimationName());

            // If the attached model has a WeaponHelper, its Target is pointed at the animal's
            // renderer transform.
            if (_attachement.Attachment != null && _attachement.Attachment.GetComponent<WeaponHelper>() != null)
            {
                MeshRenderModule renderModule = _target.Owner.Renderer as MeshRenderModule;
                Renderer _animalRenderer = renderModule.PrefabInstance.GetComponentInChildren<Renderer>();
                _attachement.Attachment.GetComponent<WeaponHelper>().Target = _animalRenderer.transform;
            }
        }

        private void KillManually()
        {
            if (_killedAnimal) { return; }
            // Passes no tool, so Kill runs the command and ends the job without hiding any object.
            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(Kill(null));
        }

        private string GetAnimationName()
        {
            if (!AnimationNames.TryGetValue(_equipment.Id, out string result))
            {
                return "hunting_spear";
            }
            return result;
        }

        /// <summary>
        /// The listener is removed on the first staging event whatever its identifier. With an
        /// identifier not handled below, the job stays in the hunting state until the 120-second
        /// fallback kills the animal.
        /// </summary>
        private void OnStagingAnimationEvent(Dictionary<string, string> data)
        {
            _animation.UnRegisterEventListener("staging", OnStagingAnimationEvent);

            if (data["identifier"] == "detach_spear")
            {
                // The projectile takes 0.2 seconds to fly to the centre of the animal's renderer
                // bounds.
                float animationTime = 200f / 1000f;
                Transform tool = _attachement.Detach(_equipment.Id, false);

                MeshRenderModule renderModule = _employee.CurrentAssignment.Owner.Renderer as MeshRenderModule;
                Renderer _animalRenderer = renderModule.PrefabInstance.GetComponentInChildren<Renderer>();
                Vector3 animalPosition = _animalRenderer.bounds.center;

                tool.LookAt(animalPosition);
                tool.Rotate(Vector3.right, 90f);

                iTween.MoveTo(tool.gameObject, iTween.Hash("position", animalPosition, "easeType", iTween.EaseType.easeOutCubic, "time", animationTime));
                _equipment = null;
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(Kill(tool));
            }
            else if (data["identifier"] == "detach_slingshot")
            {
                float animationTime = 200f / 1000f;

                // For the slingshot, a small dark sphere is created at the detached tool's
                // position and flies instead of the tool. It is destroyed after 5 seconds, and
                // Kill hides it sooner.
                GameObject clone = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                Transform tempTool = _attachement.Detach(_equipment.Id, false);
                clone.transform.position = tempTool.position;
                tempTool = clone.transform;
                tempTool.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                clone.GetComponent<MeshRenderer>().material.color = new Color(0.2f, 0.2f, 0.2f);
                GameObject.Destroy(clone, 5.0f);

                MeshRenderModule renderModule = _employee.CurrentAssignment.Owner.Renderer as MeshRenderModule;
                Renderer _animalRenderer = renderModule.PrefabInstance.GetComponentInChildren<Renderer>();
                Vector3 animalPosition = _animalRenderer.bounds.center;

                iTween.MoveTo(tempTool.gameObject, iTween.Hash("position", animalPosition, "easeType", iTween.EaseType.easeOutCubic, "time", animationTime));
                _equipment = null;
                ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(Kill(tempTool));
            }
            else if (data["identifier"] == "detach_bow")
            {
                // The bow branch has no projectile tween. It runs the command at once and ends the
                // job during this event.
                _attachement.Detach(_equipment.Id, false);
                _killedAnimal = true;

                ExecuteHuntCommand cmd = new ExecuteHuntCommand(_employee, _target);
                cmd.Execute();
                _equipment = null;
                _done = true;
                _hunting = false;
            }
        }

        /// <summary>
        /// The 0.25-second wait is longer than the 0.2-second projectile tween before the command
        /// runs. The job is marked done 0.5 seconds later. The tool is then hidden through its
        /// nearest AssetIdentifier parent, or through its root when there is none.
        /// </summary>
        public IEnumerator Kill(Transform tool)
        {
            _killedAnimal = true;

            yield return new WaitForSeconds(0.25f);

            ExecuteHuntCommand cmd = new ExecuteHuntCommand(_employee, _target);
            cmd.Execute();
            yield return new WaitForSeconds(0.5f);

            _done = true;
            _hunting = false;
            if (tool == null) { yield break; }

            AssetIdentifier ai = tool.GetComponentInParent<AssetIdentifier>();
            if (ai != null)
            {
                ai.gameObject.SetActive(false);
            }
            else
            {
                tool.root.gameObject.SetActive(false);
            }
        }
    }
}

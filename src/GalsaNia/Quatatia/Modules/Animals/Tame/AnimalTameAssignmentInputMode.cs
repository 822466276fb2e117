/*
 * Input mode that lets the player send a selected wild animal into an enclosure or another hosting
 * entity. Start highlights the animal and publishes arrows over the hosting entities, colored by
 * whether each can take the animal now; Cancel and Commit both remove the highlight and the
 * arrows. Clicking another tameable animal cancels this mode and hands the click to that animal.
 * Clicking a host that can take the animal stops the mode as completed and runs an
 * AnimalEnterEnclosureCommand when the host has room.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using IEntityManager = GalsaNia.Core.Game.Entities.IEntityManager;
using Logger = GalsaNia.Core.Utils.Logger;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Tame
{
    public class AnimalTameAssignmentInputMode : IInputMode
    {
        /// <summary>
        /// Starts true and is cleared by Cancel and Commit; OnTargetReached checks it so it only
        /// asks the input manager to stop a mode that is still running.
        /// </summary>
        private bool _running = true;
        private AnimalDataProvider _animal;
        private ISoundManager _soundManager;
        private IInputManager _input;
        private IMessageBus _bus;
        /// <summary>
        /// The host picked in OnEntitySelected; null until the player clicks a host that can take
        /// the animal.
        /// </summary>
        private IHostsEntities _assignment;
        private ParticleVisualEffect _selectEffect;
        
        public AnimalTameAssignmentInputMode(AnimalDataProvider animal, IInputManager input, IMessageBus bus, ISoundManager soundManager)
        {
            _animal = animal;
            _input = input;
            _bus = bus;
            _soundManager = soundManager;
        }

        public void Start()
        {
            PlaySelectEffect();
            SpawnArrows();
        }

        public void Cancel()
        {
            _running = false;
            HideSelectEffect();
            ClearArrows();
        }

        public void Commit()
        {
            _running = false;
            HideSelectEffect();
            ClearArrows();
        }

        private void PlayAssignmentSound()
        {
            string[] soundLabels = { "ok_01", "ok_02", "ok_03" };
            // Unity's integer Random.Range excludes the upper bound, so the index is 0, 1 or 2 and
            // any of the three labels can be picked.
            _soundManager.PlaySound(soundLabels[Random.Range(0, soundLabels.Length)]);
        }

        public void OnClicked(Cell cell)
        {
            PlayAssignmentSound();
        }

        public void OnEntitySelected(GameEntity entity)
        {
            if (entity.HasModule<TameModule>())
            {
                var animalTameModule = entity.GetModule<TameModule>();
                // Clicking the animal this mode was opened for simply cancels the mode.
                if (animalTameModule.Animal == _animal)
                {
                    _input.StopInputMode(InputModeStop.Canceled);
                    return;
                }

                // A different tameable animal that is selectable replaces this mode: the mode is
                // canceled first, then that animal's own click handling runs. An unselectable one
                // is ignored and the mode stays open.
                if (animalTameModule.IsSelectable())
                {
                    _input.StopInputMode(InputModeStop.Canceled);
                    animalTameModule.EntityClicked(true);
                    return;
                }
                else
                {
                    return;
                }
            }

            if (entity.HasModule<IHostsEntities>())
            {
                IHostsEntities hosting = entity.GetModule<IHostsEntities>();
                if (hosting == null)
                {
                    return;
                }
                // Only CanHost is checked before the feedback plays, so a host that accepts the
                // animal but has no free space still passes here.
                if (hosting.CanHost(_animal.Owner))
                {
                    _assignment = hosting;
                    PlayAssignmentSound();
                    PlayAssignmentEffect();
                    OnTargetReached();
                }
                else
                {
                    Logger.Log("Cannot host animal");
                }
            }
        }

        private void OnTargetReached()
        {
            if (_running)
            {
                _input.StopInputMode(InputModeStop.Completed);
            }

            // Space is checked again here, so clicking an orange-arrow host plays the sound and
            // effect and ends the mode, but the animal does not move in.
            if (_assignment.CanHost(_animal.Owner) && _assignment.HasActualSpaceFor(_animal.Owner))
            {
                AnimalEnterEnclosureCommand animalEnterEnclosureCommand = new AnimalEnterEnclosureCommand(_animal, _assignment.Owner.GetModule<EnclosureDataProvider>());
                animalEnterEnclosureCommand.Execute();
            }
        }

        public void PlaySelectEffect()
        {
            // The effect follows the child transform named center_bone, searched with inactive
            // children included; without it the effect sits at the origin with no bone to follow.
            GameObject animalGo = ((MeshRenderModule)_animal.Owner.Renderer).PrefabInstance.gameObject;
            Vector3 position = new Vector3(0, 0, 0);
            Vector3 extends = new Vector3(0, 0, 0);

            IEnumerable<Transform> childrenOfPrefab = animalGo.gameObject.GetComponentsInChildren<Transform>(true);
            Transform bone = null;

            foreach ( Transform bon in childrenOfPrefab )
            {
                if (bon.name == "center_bone")
                {
                    position = bon.position;
                    bone = bon;
                    break;
                }
            }

            ParticleVisualEffect particleVisualEffect = new ParticleVisualEffect(position, extends, "DudeSelectionHighlight", bone);
            // Kept so HideSelectEffect can remove it later; the assignment effect below is not
            // stored.
            _selectEffect = particleVisualEffect;
            _bus.Publish(new EffectMessage(this, particleVisualEffect));
        }

        public void HideSelectEffect()
        {
            if (_selectEffect != null)
            {
                _selectEffect.Remove();
                _selectEffect = null;
            }
        }

        public void PlayAssignmentEffect()
        {
            GameObject assignmentGo = ((MeshRenderModule)_assignment.Owner.Renderer).PrefabInstance.gameObject;
            Vector3 position = new Vector3(0, 0, 0);
            Vector3 extends = new Vector3(0, 0, 0);

            // Position and extents default to zero; when the prefab is present they come from its
            // transform and from the bounds of the first Renderer among its children, so the
            // highlight covers the target.
            if (assignmentGo != null)
            {
                position = assignmentGo.transform.position;
                extends = assignmentGo.GetComponentInChildren<Renderer>().bounds.extents;
            }

            ParticleVisualEffect effect = new ParticleVisualEffect(position, extends, "ObjectHighlightEffect", null);
            _bus.Publish(new EffectMessage(this, effect));
        }

        private void SpawnArrows()
        {
            IEnumerable<IHostsEntities> hostingList = EntityManager.GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<IHostsEntities>());

            List<GameEntity> redArrowEntities = new List<GameEntity>();
            List<GameEntity> orangeArrowEntities = new List<GameEntity>();
            List<GameEntity> greenArrowEntities = new List<GameEntity>();

            foreach (IHostsEntities hosting in hostingList)
            {
                // Arrow colors: green when the host can take the animal and has space now, orange
                // when it could take it but is full, red when it cannot host it but accepts the
                // type and asks for a red arrow; any other host gets no arrow.
                bool canHost = hosting.CanHost(_animal.Owner);

                if (canHost)
                {
                    if (hosting.HasActualSpaceFor(_animal.Owner))
                    {
                        greenArrowEntities.Add(hosting.Owner);
                    }
                    else
                    {
                        orangeArrowEntities.Add(hosting.Owner);
                    }
                }
                else
                {
                    bool canHostType = hosting.CanHostType(_animal.Owner);
                    bool shouldShowRedArrow = hosting.ShowRedArrowFor(_animal.Owner);

                    if (shouldShowRedArrow && canHostType)
                    {
                        redArrowEntities.Add(hosting.Owner);
                    }
                }
            }

            _bus.Publish(new ShowEntityHighlightArrowsMessage(this, greenArrowEntities, orangeArrowEntities, redArrowEntities, false, 0f));
        }

        protected void ClearArrows()
        {
            _bus.Publish(new ShowEntityHighlightArrowsMessage(this));
        }


        public bool ShouldScrollAtBorder
        {
            get { return false; }
        }

        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        public void SetCurrentCell(Cell cell)
        {
            //doing nothing
        }

        public void SetDown(bool down, Cell cell)
        {
            //doing nothing
        }

        /// <summary>
        /// Looked up on every access, so it always uses the current instance's entity manager.
        /// </summary>
        protected IEntityManager EntityManager
        {
            get
            {
                return ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager;
            }
        }

        public void OnEntityHeldDown(GameEntity entity)
        {
            //doing nothing in this mode
        }
    }
}

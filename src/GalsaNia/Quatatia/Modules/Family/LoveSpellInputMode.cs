/*
 * Input mode for the love spell, in which the player picks two single employees and then a home
 * for them. Start highlights all singles, and selecting one narrows the highlights to its possible
 * partners. Selecting a second highlights the living places they may move into, and clicking one
 * of those starts the family, shows the partner popup and publishes LoveSpellUsedMessage. Clicks
 * on employees that cannot be chosen show a floating message with the reason, and Cancel and
 * Commit run the same cleanup of arrows, effects and hint.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Family
{
    public class LoveSpellInputMode : IInputMode
    {
        private IMessageBus _messageBus;
        private IInstanceManager _instanceManager;

        /// <summary>
        /// Singles returned by GetSingles(false) at Start; only these employees can be selected.
        /// </summary>
        private List<GameEntity> _allValidEmployees;
        /// <summary>
        /// Employees currently offered: all singles with nothing selected, or the possible partners
        /// of the one selected.
        /// </summary>
        private IEnumerable<GameEntity> _currentlyValidEmployees;
        /// <summary>
        /// Filled only once two employees are picked and cleared whenever the selection drops back,
        /// so clicking a building then does nothing.
        /// </summary>
        private List<GameEntity> _currentlyValidLivingPlaces;

        private List<GameEntity> _selectedEmployees;
        /// <summary>
        /// Tracked so HideAllEffects can remove every selection effect.
        /// </summary>
        private List<ParticleVisualEffect> _selectionEffects;

        private readonly IEmployeeManager _employeeManager;

        /// <summary>
        /// Set by the first popup and never cleared here, so each instance shows the partner popup
        /// at most once.
        /// </summary>
        private Notifications.NotificationConfig _partnerConfig;
        private readonly IUserManager _userManager;

        public LoveSpellInputMode(IMessageBus bus, IInstanceManager instanceManager, IEmployeeManager employeeManager)
        {
            _messageBus = bus;
            _instanceManager = instanceManager;
            _employeeManager = employeeManager;
            _userManager = ServiceLocator.Instance.GetService<IUserManager>();
        }

        public void Start()
        {
            IEnumerable<GameEntity> available_employees = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES);

            _allValidEmployees = _employeeManager.GetSingles(false).ToList();

            _selectedEmployees = new List<GameEntity>();
            _currentlyValidLivingPlaces = new List<GameEntity>();

            _selectionEffects = new List<ParticleVisualEffect>();

            // With nothing selected this highlights every single.
            UpdateHightlighting();

            //Show hint for all players with evo level < 3
            if (_userManager.User.EvoLevel <= 2)
            {
                _messageBus.Publish(new Modules.Hints.ShowHintMessage( this, new Modules.Hints.HintConfig("love_mode", Loca.Get("hint_love_spell"),"icon_spell_love_i", false, Modules.Hints.HintPriority.Normal, 0.0f, Alvario.Stonies.Modules.Hints.HintManager.RenderTypes.Arbitrarily,true)));

            }
        }

        public void Cancel()
        {
            RemoveHighlighting();
            HideAllEffects();
            HideHint();
        }

        public void Commit()
        {
            RemoveHighlighting();
            HideAllEffects();
            HideHint();
        }


        private void HideHint()
        {
            _messageBus.Publish(new Modules.Hints.HideHintMessage(this, "love_mode", false));
        }


        private void RemoveHighlighting()
        {
            // Sends the arrows message with no entity list; Cancel and Commit use it to end the
            // highlighting.
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this));
        }

        /// <summary>
        /// No cell is a hot zone and cell clicks do nothing; the mode works only through entity
        /// selection.
        /// </summary>
        public bool IsHotZone(Cell cell)
        {
            return false;
        }

        public void OnClicked(Cell cell)
        {
        }

        public void OnEntitySelected(GameEntity entity)
        {
            // Clicking a picked single deselects it, and clicking an offered one while fewer than
            // two are picked selects it; any other single goes to VisualizeCause.
            if (_allValidEmployees.Contains(entity))
            {
                if (_selectedEmployees.Contains(entity))
                {
                    _selectedEmployees.Remove(entity);
                    UpdateHightlighting();
                    return;
                }

                if (_currentlyValidEmployees.Contains(entity) && _selectedEmployees.Count < 2)
                {
                    _selectedEmployees.Add(entity);

                    // The second pick keeps the first pick's effect, adds one for this entity and
                    // moves on to homes instead of re-highlighting employees.
                    if (_selectedEmployees.Count == 2)
                    {
                        ShowSelectEffect(entity);
                        HighlightLivingPlaces();
                        return;
                    }

                    UpdateHightlighting();
                    return;
                }

                VisualizeCause(entity);
                return;
            }

            // Employees outside the singles list only explain themselves while the pair is
            // incomplete; with two picked, such clicks fall through to the building check.
            if (entity.HasModule<EmployeeDataProvider>() && _selectedEmployees.Count < 2)
            {
                VisualizeCause(entity);
                return;
            }

            if (_currentlyValidLivingPlaces.Contains(entity))
            {
                // The family is started from the two picked employees and the chosen building,
                // whose family info is then read for the popup.
                var command = new StartFamilyCommand(_selectedEmployees.Select((e) => e.GetModule<EmployeeDataProvider>()), entity.GetModule<BuildingDataProvider>());
                command.Execute();

                var familyInfo = entity.GetModule<BuildingDataProvider>().Data.FamilyInfo;
                EmployeePartnerPopUp(familyInfo);

                _messageBus.Publish(new LoveSpellUsedMessage(this));
            }
        }

        private void VisualizeCause(GameEntity entity)
        {
            //Color visualization
            var buildingDataProvider = entity.GetModule<Employees.Living.EmployeeLivingPlaceModule>().GetLivingPlace();
            var employee = entity.GetModule<EmployeeDataProvider>();
            // Partner checks compare against the first picked employee only, so with nothing
            // picked only the first two checks can fire.
            var selectedEmployee = _selectedEmployees != null && _selectedEmployees.Count > 0 ? _selectedEmployees[0].GetModule<EmployeeDataProvider>() : null;

            // Checks run in order and only the first failing one shows a message, or none at all
            // if every check passes; this first one catches an employee already in the couple of
            // its living place.
            if (buildingDataProvider != null && buildingDataProvider.Data.FamilyInfo.Couple != null && buildingDataProvider.Data.FamilyInfo.Couple.Contains(entity.GetModule<EmployeeDataProvider>().Id))
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("love_spell_already_in_love"), Color.red, entity.Spatial.CenterCell, Vector2.zero));
                return;
            }

            // Employees below life phase 3 cannot be chosen.
            if (employee.Employee.LifePhase < 3)
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("love_spell_invalid_employee_target"), Color.red, entity.Spatial.CenterCell, Vector2.zero));
                return;
            }

            if (selectedEmployee != null && ServiceLocator.Instance.GetService<IEmployeeManager>().AreEmployeesRelated(employee, selectedEmployee))
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("love_spell_invalid_stonies_related"), Color.red, entity.Spatial.CenterCell, Vector2.zero));
                return;
            }

            if (selectedEmployee != null && selectedEmployee.Data.Gender == employee.Data.Gender)
            {
                _messageBus.Publish(new ShowScrollingMessageMessage(this, Loca.Get("love_spell_invalid_stonies_have_same_gender"), Color.red, entity.Spatial.CenterCell, Vector2.zero));
                return;
            }
        }

        private void EmployeePartnerPopUp(VOFamilyInfo familyInfo)
        {
            if (_partnerConfig != null)
                return;

            var buttons = new []
            {
                new Quatatia.Modules.Notifications.NotificationButton(Loca.Get("alert_button_ok")),
            };
            var partnerNotificationData = new GalsaNia.Assets.Quatatia.Modules.Family.Scripts.EmployeePartnerNotificationData(familyInfo);
            _partnerConfig = new Notifications.NotificationConfig(typeof (GalsaNia.Assets.Quatatia.Modules.Family
                .Scripts.EmployeePartnerNotification), buttons, partnerNotificationData);
            _messageBus.Publish(new Notifications.Messages.ShowPopupMessage(this, _partnerConfig));
        }

        private void HighlightLivingPlaces()
        {
            _currentlyValidLivingPlaces.Clear();

            var available_livingPlaces = _instanceManager.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);
            foreach (var currentEmployee in _selectedEmployees)
            {
                EmployeeDataProvider employee = currentEmployee.GetModule<EmployeeDataProvider>();
                // An employee who already has a home offers only that home, and First throws if no
                // building has that id. Example: A lives in X and B has none, so only X is
                // offered.
                if (employee.Data.LivingPlaceId != null)
                {
                    _currentlyValidLivingPlaces.Add(available_livingPlaces.First((building) => building.GetModule<BuildingDataProvider>().Id == employee.Data.LivingPlaceId));
                }
            }
            // If neither has a home, every living place with no adults in it is offered.
            if (_currentlyValidLivingPlaces.Count == 0)
            {
                _currentlyValidLivingPlaces = available_livingPlaces.Where((entity) => entity.HasModule<LivingPlaceModule>() && entity.GetModule<LivingPlaceModule>().AdultsInLivingPlace().Count() == 0).ToList();
            }
            // With no home at all a text popup explains it, but the arrows and
            // FamilySelectedMessage are still sent, with an empty list.
            if (_currentlyValidLivingPlaces.Count == 0)
            {
                _messageBus.Publish<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowTextMessage(this, Loca.Get("needs_empty_living_place_popup_content"), Loca.Get("needs_living_place_popup_title"), string.Empty, null, false, null));
            }

            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, _currentlyValidLivingPlaces, null, null, new Vector3(0f, 240f), true, 0f));
            _messageBus.Publish(new FamilySelectedMessage(this));
        }

        private void UpdateHightlighting()
        {
            // Callers here reach this with zero or one employee picked, since the path with two
            // goes to HighlightLivingPlaces instead.
            _currentlyValidLivingPlaces.Clear();

            // Effects are rebuilt from scratch: all are removed, and a single remaining pick gets
            // its effect back.
            HideAllEffects();

            if (_selectedEmployees.Count == 1)
            {
                ShowSelectEffect(_selectedEmployees.First());
                var currentEmployee = _selectedEmployees.First();
                var employee = currentEmployee.GetModule<EmployeeDataProvider>();

                // Partners are drawn from the singles list only, given the picked employee.
                _currentlyValidEmployees = _employeeManager.GetPossiblePartners(employee, _allValidEmployees);
            }
            else if (_selectedEmployees.Count == 0)
            {
                _currentlyValidEmployees = _allValidEmployees.ToList();
            }
            _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, _currentlyValidEmployees, null, null, new Vector3(0f, 240f), true, 0f));
        }

        public void ShowSelectEffect(GameEntity entity)
        {
            // Throws InvalidCastException if the renderer is not a MeshRenderModule.
            var entityGameObject = ((MeshRenderModule)entity.Renderer).PrefabInstance.gameObject;
            var particlePosition = new Vector3(0, 0, 0);
            var rotation = new Vector3(0, 0, 0);
            //We need to find the first transform position in the selected entity
            var allTransforms = entityGameObject.gameObject.GetComponentsInChildren<Transform>(true);
            // Inactive children are searched too; without a position_bone the effect sits at the
            // world origin with no parent.
            Transform foundParent = null;
            foreach (var transform in allTransforms)
            {
                if (transform.name == "position_bone")
                {
                    particlePosition = transform.position;
                    foundParent = transform;
                    break;
                }
            }
            var effect = new ParticleVisualEffect(particlePosition, rotation, "DudeSelectionHighlight", foundParent);
            _selectionEffects.Add(effect);
            _messageBus.Publish(new EffectMessage(this, effect));
        }

        private void HideAllEffects()
        {
            // Removes each tracked effect, then forgets them all.
            _selectionEffects.ForEach((e) =>
            {
                e.Remove();
            });
            _selectionEffects.Clear();
        }

        public void SetCurrentCell(Cell cell)
        {
        }

        public void SetDown(bool down, Cell cell)
        {
        }

        public bool ShouldScrollAtBorder
        {
            get { return false; }
        }



        public void OnEntityHeldDown(GameEntity entity)
        {
        }
    }
}

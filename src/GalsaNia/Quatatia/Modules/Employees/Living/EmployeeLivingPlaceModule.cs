/*
 * Tracks whether an adult employee still needs a home of its own and steers the UI and job
 * assignment accordingly. HasNeed is the shared test: it drives the persistent speech pin in
 * UpdateSimulation, the highlight arrows and hint on selection, and the popup behind the pin. It
 * also drives MayAssignTo, which restricts such an employee to living places (or, for born
 * workers, food places) and keeps others away from them. GetLivingPlace resolves LivingPlaceId to
 * a building's data provider and caches it until the id changes.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Employees.Living
{
    public class EmployeeLivingPlaceModule : IGameEntityModule, ISimulationListener, IEmployeeAssignmentValidator, IEmployeeSelectedHandler, IPinActionHandler
    {
        private EmployeeDataProvider _employee;
        private IEntityManager _entityManager;
        private IMessageBus _messageBus;
        private BuildingDataProvider _livingPlace;
        /// <summary>
        /// Set only when highlight arrows were published, so deselection clears them only when
        /// needed.
        /// </summary>
        private bool _entitiesHighlighted;

        public EmployeeLivingPlaceModule(EmployeeDataProvider employee, IMessageBus messageBus, IEntityManager entityManager)
        {
            _employee = employee;
            _messageBus = messageBus;
            _entityManager = entityManager;
        }

        public GameEntity Owner { get; set; }

        public void EmployeeSelected(EmployeeDataProvider employee)
        {
            // Uses the module's own employee, not the argument.
            if (HasNeed())
            {
                var suitableEntities = new List<GameEntity>();
                var notSuitableEntities = new List<GameEntity>();

                var entities = _entityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS);
                foreach (var entity in entities)
                {
                    var livingPlaceModule = entity.GetModule<LivingPlaceModule>();
                    // Buildings without a LivingPlaceModule appear in neither list.
                    if (livingPlaceModule == null) continue;
                    HasJobResultType couldAccept = livingPlaceModule.CouldAccept(_employee);

                    if (couldAccept == HasJobResultType.Accept)
                    {
                        suitableEntities.Add(entity);
                    }
                    else
                    {
                        notSuitableEntities.Add(entity);
                    }
                }

                // Counts every building entity, including those skipped above, so arrows are
                // published whenever any building exists.
                if (entities.Count() > 0)
                {
                    _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this, suitableEntities, null, notSuitableEntities));
                    _entitiesHighlighted = true;
                }

                _messageBus.Publish(
                    new ShowHintMessage(this, new HintConfig("employee_living_place",
                                                            Loca.Get("hint_employee_living_place_needed", "name", _employee.Data.Name.ToString()),
                                                                "constructions/construction_grass_hut",
                                                                false)));
            }
        }

        public void EmployeeDeselected(EmployeeDataProvider employee)
        {
            if (_entitiesHighlighted)
            {
                _messageBus.Publish(new ShowEntityHighlightArrowsMessage(this));
                _entitiesHighlighted = false;
            }
            // The hint is hidden on every deselection, whether or not it was shown.
            _messageBus.Publish(new HideHintMessage(this, "employee_living_place"));
        }

        /// <summary>
        /// True for a non-external employee in life phase 3 or later who either has no
        /// LivingPlaceId or whose living place's couple includes one of their parents, meaning they
        /// live in their parents' home. A LivingPlaceId that GetLivingPlace cannot resolve yields
        /// false.
        /// </summary>
        public bool HasNeed()
        {
            BuildingDataProvider livingPlace = GetLivingPlace();
            return _employee.Data.WorkerType != WorkerType.External &&
                   _employee.Data.LifePhase >= 3 &&
                   (_employee.Data.LivingPlaceId == null
                    || (livingPlace != null && livingPlace.Data.FamilyInfo.Couple.Any(couple => _employee.Data.Parents.Contains(couple))));
        }

        /// <summary>
        /// When a home is needed, living places accept, born workers also accept food places, and
        /// anything else gets OnlyLivingPlacesAllowed. When none is needed, any non-living place
        /// accepts and a living place gets NoLivingPlaceNeeded.
        /// </summary>
        public HasJobResultType MayAssignTo(IWorkerAssignmentModule workingPlace)
        {
            if (HasNeed())
            {
                if (workingPlace is LivingPlaceModule ||
                    (_employee.Data.WorkerType == WorkerType.Born && workingPlace.ResultType == WorkingPlaceResultType.Food))
                {
                    return HasJobResultType.Accept;
                }
                else
                {
                    return EmployeeLivingPlaceJobResultType.OnlyLivingPlacesAllowed;
                }
            }
            if (!(workingPlace is LivingPlaceModule))
            {
                return HasJobResultType.Accept;
            }

            return EmployeeLivingPlaceJobResultType.NoLivingPlaceNeeded;
        }

        public void VisualiseCause(HasJobResultType cause, IMessageBus messageBus)
        {
            // Only the OnlyLivingPlacesAllowed cause is shown, as a three-second speech pin; other
            // causes show nothing here.
            if (cause == EmployeeLivingPlaceJobResultType.OnlyLivingPlacesAllowed)
            {
                Owner.GetModule<PinModule>().ShowPin(new PinConfig("construction_grass_hut", PinBaseType.Speech, 3f));
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
        }

        public void UpdateSimulation()
        {
            // Runs each update. The pin stays up indefinitely while the need lasts and the
            // employee is not walking to an assignment. Show and hide use the same pin type so the
            // hide matches the shown pin.
            if (HasNeed() && !_employee.WalkingToAssignment)
            {
                Owner.GetModule<PinModule>().ShowPin(new PinConfig("needs_living_place",
                                                                   PinBaseType.Speech,
                                                                   float.PositiveInfinity)
                                                     {
                                                         IconName = "constructions/construction_grass_hut",
                                                         RemoveOnClick = false
                                                     });
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(new PinConfig("needs_living_place",
                                                                   PinBaseType.Speech,
                                                                   float.PositiveInfinity)
                                                     {
                                                         IconName = "constructions/construction_grass_hut",
                                                         RemoveOnClick = false
                                                     });
            }
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // Other pin types are ignored by this handler.
            if (pinConfig.PinType == "needs_living_place")
            {
                // Rechecks the need because it may have ended since the pin was shown.
                if (HasNeed() && !_employee.WalkingToAssignment)
                {
                    var title = Loca.Get("needs_living_place_popup_title");
                    var message = Loca.Get("needs_living_place_popup_content");
                    _messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this,
                                                            message,
                                                            title,
                                                            "constructions/construction_grass_hut"));
                }
            }
        }

        /// <summary>
        /// Returns null when LivingPlaceId is null, which also clears the cache, or when there are
        /// no buildings at all, which leaves the cache untouched.
        /// </summary>
        public BuildingDataProvider GetLivingPlace()
        {
            if (_employee.Data.LivingPlaceId != null)
            {
                // The building list is only searched on a cache miss or when the employee's id no
                // longer matches the cached building.
                if (_livingPlace == null || _livingPlace.Data.id != _employee.Data.LivingPlaceId)
                {
                    List<GameEntity> buildings = _entityManager.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).ToList();
                    if (buildings.Count == 0)
                    {
                        return null;
                    }
                    // First throws InvalidOperationException if no building has the id.
                    _livingPlace = buildings.First(b => b.GetModule<BuildingDataProvider>().Data.id == _employee.Data.LivingPlaceId).GetModule<BuildingDataProvider>();
                }
            }
            else
            {
                _livingPlace = null;
            }

            return _livingPlace;
        }
    }
}

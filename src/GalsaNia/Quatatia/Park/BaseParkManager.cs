/*
 * Loads the player's park from the park web service and registers object definitions read from a
 * graph document. Initialize first makes sure the game prototypes are loaded. On first load it
 * requests them, hands them to the factory manager, marks the service initialized and asks for the
 * complete park through RefreshPark. The park response is filled in before HandleCompletePark
 * stores it: slots get their buildings, and missing container chambers are created.
 * HandleCompletePark then sets up extensions, the path network and equipment templates. Subclasses
 * change this flow through the virtual members.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cache;
using Quatatia.Modules.Container;
using Quatatia.Modules.Container.commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Skills;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Equipment;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Repair;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using Cell = GalsaNia.Core.Game.Cell;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Abstract. Subclasses can replace template loading by overriding InitializeTemplates and
    /// getGamePrototypes_OnComplete, and can extend park handling by overriding HandleCompletePark.
    /// </summary>
    public abstract class BaseParkManager : InitializableService, IGraphLoader, IParkManager
	{
        protected readonly IEntityManager _entityManager;
        private IGameEntityFactory _factory;
        protected ParkService _parkService;
        private IUserManager _userManager;
        protected PathNetwork _pathNetwork;

        /// <summary>
        /// Park value object from the last handled complete-park response; it stays null until
        /// HandleCompletePark runs.
        /// </summary>
        private VOPark _parkData;

        /// <summary>
        /// Latest complete-park response. RefreshPark sets it back to null before each request.
        /// </summary>
        private GetCompleteParkOfUserResponse _parkResponse;
        /// <summary>
        /// Callback given to Initialize. It is held until the park response arrives, then handed to
        /// HandleCompletePark once and cleared.
        /// </summary>
        private Action _currentInitializeCallback;

        protected BaseParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, IEntityManager entityManager, IUserManager userManager, PathNetwork pathNetwork)
            : base(messageBus)
        {
            _factory = factory;
            _parkService = parkService;
            _entityManager = entityManager;
            _userManager = userManager;
            _pathNetwork = pathNetwork;
        }

        public VOPark ParkData
        {
            get { return _parkData; }
        }

        public override int PriorityNum
        {
            get { return 3; }
        }

        // Initialize
		public void Initialize( Action callback )
		{
            // The callback is stored before any request goes out, so it is already there when the
            // asynchronous park response comes back.
            _currentInitializeCallback = callback;
			// InitializeTemplates returns true when it has already started loading. Otherwise
			// prototypes are requested with an empty checksum, and their completion handler goes
			// on to load the park.
			if( !InitializeTemplates() )
			{
				_parkService.getGamePrototypes.Call( getGamePrototypes_OnComplete, OnError, String.Empty );
			}
		}

        /// <summary>
        /// Base version: when the service is already initialized, the prototypes are taken as
        /// present and only the park is reloaded. The return value tells Initialize whether it
        /// still has to fetch prototypes.
        /// </summary>
        protected virtual bool InitializeTemplates()
        {
            if (IsInitialized)
                RefreshPark();
            return IsInitialized;
        }

	    /// <summary>
	    /// Id of the current user, sent as the argument of the complete-park request. It is
	    /// virtual, so a subclass may return another id.
	    /// </summary>
	    protected virtual String UserId
	    {
	        get { return _userManager.User.Id; }
	    }


        /// <summary>
        /// Initialization hook of the service: starts loading through LoadParkOnInit, which calls
        /// Initialize without a callback.
        /// </summary>
        protected override void InitializeSelf()
        {
            LoadParkOnInit();
        }

        /// <summary>
        /// Removes every entity the entity manager holds and de-initializes the factory manager
        /// that holds the prototypes. It also drops a pending initialize callback, so a park
        /// response that arrives later passes null instead.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _entityManager.RemoveEntities(_entityManager.GetEntities());
            _currentInitializeCallback = null; // just in case it was set
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().DeInitialize();
        }

        /// <summary>
        /// Empty hook for subclasses that react to a park extension response.
        /// </summary>
        public virtual void ExtendPark(ExtendParkResponse response)
        {
           
        }

        /// <summary>
        /// Coroutine hook that yields once and then ends; subclasses can override it.
        /// </summary>
        public virtual System.Collections.IEnumerator LoadLevels()
        {
            yield return null;
        }

        protected virtual void LoadParkOnInit()
        {
            Initialize(null);
        }

        /// <summary>
        /// Fills in the raw response before handing it on. Production, research and repair slots
        /// and the praying slot each get their building's id. Production slots also get the
        /// building's MaxProduction and their resolved conversion, and research slots get their
        /// resolved research. A null id leaves that reference null.
        /// </summary>
        private void getCompleteParkOfUser_OnComplete(GetCompleteParkOfUserResponse parkResponse)
        {
            _parkResponse = parkResponse;
            var productionManager = ServiceLocator.Instance.GetService<IProductionManager>();
            var researchManager = ServiceLocator.Instance.GetService<IResearchManager>();
            
            parkResponse.park.Buildings.ForEach(b =>
            {
                // Slot lists may be absent on a building, so each list is checked for null before
                // it is walked.
                if (b.production_slots != null)
                    b.production_slots.ForEach(s =>
                    {
                        s.ProductConversion = s.ProductConversionId != null
                            ? productionManager.GetConversion(s.ProductConversionId)
                            : null;
                        s.BuildingInstanceId = b.id;
                        s.MaxProduction = b.MaxProduction;
                        
                    });

                if (b.research_slots != null)
                    b.research_slots.ForEach(s =>
                    {
                        s.Research = s.ResearchId !=null ? researchManager.GetResearch(s.ResearchId) : null;
                        s.BuildingInstanceId = b.id;
                    });

                if (b.PrayingSlot != null)
                    b.PrayingSlot.BuildingInstanceId = b.id;
                
                if (b.repair_slots != null)
                    b.repair_slots.ForEach(s => {
                        s.BuildingInstanceId = b.id;
                    });
            });

            // Only in the player's own instance, chambers are filled in. For each container, each
            // template chamber that is not locked and whose type the container lacks is created
            // with CreateContainerChamberCommand. Example: template chambers A (unlocked), B
            // (locked) and C (unlocked), with the container holding A, create only C.
            if(ServiceLocator.Instance.GetService<IInstanceManager>().IsOwn)
            {
                var containerManager = ServiceLocator.Instance.GetService<IContainerManager>();
                if (parkResponse.park.Containers != null)
                {
                    parkResponse.park.Containers.ForEach(c =>
                    {
                        var template = containerManager.ContainerTemplates.FirstOrDefault(t => t.id.Value.Equals(c.container_id));
                        foreach (var chamberTemplate in template.Chambers)
                        {
                            if (!(chamberTemplate.Locked || c.Chambers.Any(chamber => chamber.Type == chamberTemplate.Type)))
                            {
                                var createChamberCommand = new CreateContainerChamberCommand(c, chamberTemplate);
                                createChamberCommand.Execute();
                            }
                        }
                    });
                }
            }


            // The stored callback is used here and then reset, so one Initialize call hands its
            // callback to HandleCompletePark only once.
            if (_parkResponse != null)
            {
                HandleCompletePark(parkResponse, _currentInitializeCallback);
                _currentInitializeCallback = null;
            }
        }

        /// <summary>
        /// Stores the prototypes in the factory manager. On first load it then marks the service
        /// initialized and requests the park; when the service is already initialized, the
        /// prototypes are only replaced.
        /// </summary>
        protected virtual void getGamePrototypes_OnComplete(GetGamePrototypesResponse prototypesResponse)
        {
            OverrideTemplates(prototypesResponse);
            if (IsInitialized == false)
            {
                IsInitializedSelf = true;
                RefreshPark();
            }
        }

        private void OverrideTemplates(GetGamePrototypesResponse prototypesResponse)
        {
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().HandlePrototypes(prototypesResponse);
        }

        /// <summary>
        /// Clears the previous response and requests the complete park for UserId. The answer
        /// arrives in getCompleteParkOfUser_OnComplete, and errors go to OnError.
        /// </summary>
        public void RefreshPark()
        {
            _parkResponse = null;
            _parkService.getCompleteParkOfUser.Call(getCompleteParkOfUser_OnComplete, OnError, UserId);
        }

        /// <summary>
        /// Shared error handler for both web calls. It only logs, so after a failed request the
        /// stored initialize callback stays set and the park data stays as it was.
        /// </summary>
        protected static void OnError(WebError error)
        {
            Logger.Log(error);
        }

        /// <summary>
        /// Base handling: keeps the park, gives it to the extension manager, initializes the path
        /// network, and links each equipped item in employee inventories to its template by
        /// EquipmentId. The base version does not invoke the callback.
        /// </summary>
        protected virtual void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
        {
            _parkData = response.park;

            ServiceLocator.Instance.GetService<IExtensionManager>().SetPark(_parkData);

            _pathNetwork.Init();

            var equipmentManager = ServiceLocator.Instance.GetService<IEquipmentManager>();
            response.park.Employees.ForEach(emp =>
            {
                // Employees without an inventory are skipped, and empty slots get no template.
                if(emp.Inventory != null)
                emp.Inventory.Slots.ForEach(slot =>
                {
                    if (slot.Equipment != null)
                    {
                        slot.Equipment.Template = equipmentManager.GetTemplate(slot.Equipment.EquipmentId);
                    }
                });
            });
        }

        /// <summary>
        /// Entry point for IGraphLoader: each "gameobject" child of the element becomes one object
        /// definition.
        /// </summary>
        public void Load(IGraphSerializer element)
        {
            var childNodes = element.GetChildNodes( "gameobject" );
            foreach( var childNode in childNodes )
            {
                LoadElement( childNode );
            }
        }

        private void LoadElement(IGraphSerializer element)
        {
            // Id and type fall back to empty strings when the attributes are missing.
            string prototypeId = element.GetAttribute("id", String.Empty);
            string type = element.GetAttribute("type", String.Empty);

            GameObjectDefinition objectDefinition = new GameObjectDefinition();
            objectDefinition.type = type;
            // Each of the four cell sets is optional; a missing child node leaves that set null.
            objectDefinition.occupation = LoadCellSet(element.GetChildNode("occupation"));
            objectDefinition.blockingCells = LoadCellSet(element.GetChildNode("blockingCells"));
            objectDefinition.ValidCells = LoadCellSet(element.GetChildNode("validCells"));
            objectDefinition.EntranceCells = LoadCellSet(element.GetChildNode("entranceCells"));
            IGraphSerializer animationSpots = element.GetChildNode("animationSpots");

            objectDefinition.Components = new System.Collections.Generic.List<GameObjectComponentRef>();
            var componentNodes = element.GetChildNodes("component");
            foreach (var componentRef in componentNodes)
            {
                var component = LoadComponentRef(componentRef);
                if (component != null)
                {
                    objectDefinition.Components.Add(component);
                }
            }
            // The finished definition goes to the factory manager's
            // ConditionallyAddGameObjectDefinition, keyed by type and prototype id.
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().ConditionallyAddGameObjectDefinition(type, prototypeId, objectDefinition);
        }

        /// <summary>
        /// Returns null when the node is missing. Otherwise it builds a set from the "rect"
        /// children (x, y, width, height) and then the "cell" children, each cell added as a 1x1
        /// rectangle. Example: rect x=2 y=3 width=2 height=1 plus cell x=0 y=0 add the 2x1 area at
        /// (2,3) and the single cell at (0,0). A missing or non-numeric attribute makes int.Parse
        /// throw.
        /// </summary>
        private static CellSet LoadCellSet(IGraphSerializer cellSetNode)
		{
            CellSet cellSet =null;
            if (cellSetNode != null)
            {
                cellSet = new CellSet(0, 0, 0, 0, 0, 0);
                foreach (var rectNode in cellSetNode.GetChildNodes("rect"))
                {
                    Int32 x = int.Parse(rectNode.GetAttribute("x", String.Empty));
                    Int32 y = int.Parse(rectNode.GetAttribute("y", String.Empty));
                    Int32 width = int.Parse(rectNode.GetAttribute("width", String.Empty));
                    Int32 height = int.Parse(rectNode.GetAttribute("height", String.Empty));
                    cellSet.Add(x, y, width, height, 0, 1);
                }
                foreach (var cellNode in cellSetNode.GetChildNodes("cell"))
                {
                    Int32 x = int.Parse(cellNode.GetAttribute("x", String.Empty));
                    Int32 y = int.Parse(cellNode.GetAttribute("y", String.Empty));
                    cellSet.Add(x, y, 1, 1, 0, 1);
                }
            }
			return cellSet;
		}

        /// <summary>
        /// Copies the component's attributes, with missing text attributes read as empty strings.
        /// State is different: a "constructionsite" component defaults to "under_construction", and
        /// any other component to null.
        /// </summary>
        private GameObjectComponentRef LoadComponentRef(IGraphSerializer componentRefNode)
        {
            GameObjectComponentRef componentRef = new GameObjectComponentRef();
            componentRef.id = componentRefNode.GetAttribute("id", String.Empty);
            if (componentRef.id == "constructionsite")
            {
                componentRef.state = componentRefNode.GetAttribute("state", "under_construction");
            }
            else
            {
                componentRef.state = componentRefNode.GetAttribute("state", null);
            }
            componentRef.visualstate = componentRefNode.GetAttribute("visualstate", String.Empty);
            componentRef.type = componentRefNode.GetAttribute("type", String.Empty);
            componentRef.compref = componentRefNode.GetAttribute("compref", String.Empty);
            componentRef.skin = componentRefNode.GetAttribute("skin", String.Empty);
            componentRef.resourcePack = componentRefNode.GetAttribute("resourcepack", String.Empty);
            componentRef.animationcompletestate = componentRefNode.GetAttribute("animationcompletestate", String.Empty);
            componentRef.animation = componentRefNode.GetAttribute("animation", String.Empty);
            componentRef.effect = componentRefNode.GetAttribute("effect", String.Empty);
            componentRef.workeractivity = componentRefNode.GetAttribute("workeractivity", String.Empty);
            // Interruptable defaults to true when the attribute is absent; when present, it must
            // parse as a bool.
            componentRef.interruptable = componentRefNode.HasAttribute("interruptable") ? bool.Parse(componentRefNode.GetAttribute("interruptable", String.Empty)) : true;
            return componentRef;
        }

    }
}

/*
 * After each CompleteParkHandledMessage, makes sure the player's own park contains a container
 * with id "container_cave". This happens only when the container factory has a template of that id
 * and no container entity with that id exists yet. In that case it builds the entity from the
 * template, places it at cell (70, 87) in both its data and its spatial position, runs a
 * create-entity command with the entity's id, and adds it to the own entity manager. If the cave
 * tutorial is active and the user's evo level is at least 3, it also publishes a message asking
 * for highlight arrows on the new cave.
 */
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Gifts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Storage;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Resource;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using Quatatia.Modules.Container;
using GalsaNia.Quatatia.Payment;
using System;
using Quatatia.Modules.CavePaintings;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Research;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.User;

namespace Quatatia.Games.Stonies
{
    public class AccountModifyManager : InitializableService, IAccountModifyManager
    {       
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="messageBus">Central message bus.</param>
        public AccountModifyManager(IMessageBus messageBus)
            : base(messageBus)
        {}

        /// <summary>
        /// Priority of initializing in relation to other managers
        /// </summary>
        public override int PriorityNum
        {
            get { return 7; }
        }

        public override InitPriority Priority
        {
            get
            {
                return InitPriority.Normal;
            }
        }

        /// <summary>
        /// Deinitializes the service.
        /// </summary>
        protected override void DeInitializeSelf()
        {
        } //-- DeInitializeSelf

        /// <summary>
        /// Initializes the service.
        /// </summary>
        protected override void InitializeSelf()
        {
            // The handler is subscribed on the bus each time InitializeSelf runs; the initialized
            // flag is set only on the first call.
            _bus.Subscribe<CompleteParkHandledMessage>(OnCompleteParkHandled);            

            if(!IsInitialized)
            {
                IsInitializedSelf = true;
            }
        } //-- InitializeSelf

        private void OnCompleteParkHandled(CompleteParkHandledMessage msg)
        {
            var factory = ServiceLocator.Instance.GetService<IFactoryManager>();
            var containerService = factory.GetFactory<ContainerFactory>();
            // Without a "container_cave" template the handler does nothing, so no cave is created
            // and no arrows are shown.
            if (containerService.GetTemplate("container_cave") != null)
            {
                var indexFinder = ServiceLocator.Instance.GetService<IInstanceManager>();
                // The Where filter reads ContainerModule data from every container entity, so each
                // entity of that type must carry the module. Count() runs the filter; one existing
                // match is enough to skip creation, so later park messages never add a second
                // cave.
                var containers =
                    indexFinder.Own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.CONTAINER)
                        .Where(e => e.GetModule<ContainerModule>().Data.container_id.Equals("container_cave"));
                if (containers == null || containers.Count() == 0)
                {
                    var cave = containerService.CreateNewEntityByTemplateId("container_cave");
                    var pod = cave.GetModule<ParkObjectDataProvider>();
                    // The same cell (70, 87) is written to the data provider and used for the
                    // spatial move at layer 0, so the stored position and the visible position
                    // agree.
                    pod.Data.cell_x = 70;
                    pod.Data.cell_y = 87;
                    cave.Spatial.MoveTo(Cell.GetCell(70, 87, 0));
                    var ce = new GalsaNia.Quatatia.Park.Commands.CreateEntityCommand("createContainer", pod, null);
                    // The command takes its id from the new entity's data, so the created record
                    // and the entity share one id. The command runs before the entity is added to
                    // the entity manager.
                    ce.NewId = pod.Data.id;
                    ce.Execute();


                    indexFinder.Own.EntityManager.AddEntity(cave);

                    var tm = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Tutorial.ITutorialManager>();
                    var activeTutorial = tm.GetActiveTutorial();

                    var playerService = ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>();

                    // All three conditions must hold. For example, with evo level 2, or with no
                    // active tutorial, or with a tutorial named anything other than
                    // "tutorial_cave", the cave is still created but no arrows are published. The
                    // null check comes before Name is read.
                    if(playerService.User.EvoLevel >= 3 && activeTutorial != null && activeTutorial.Name.Equals("tutorial_cave"))
                        _bus.Publish(new ShowEntityHighlightArrowsMessage(this, new [] {cave}, null, null, new UnityEngine.Vector3(0f, 180f, 0f)));
                }
            }
        }
    }
}

/*
 * Park manager bound to a user id passed to its constructor: UserId returns that stored id,
 * LoadParkOnInit is overridden to do nothing, and when the base class initializes templates this
 * class calls RefreshPark and reports success.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Core.Util;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Games.Stonies
{
    public class FriendParkManager : StoniesParkManager
    {
        private readonly string _userId;
        public FriendParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService,
                                IEntityManager entityManager, IUserManager userManager, string userId, PathNetwork pathNetwork, ICoroutineStarter coroutineStarter, ILevelLoader levelLoader)
            : base(factory, messageBus, parkService, entityManager, userManager, pathNetwork, coroutineStarter, levelLoader)
        {
            _userId = userId;
        }   

        protected override bool InitializeTemplates()
        {
            RefreshPark();
            return true;
        }

        protected override string UserId
        {
            get { return _userId; }
        }

        /// <summary>
        /// Left empty so no park is loaded at this point; the park is filled only through the
        /// RefreshPark call in InitializeTemplates.
        /// </summary>
        protected override void LoadParkOnInit()
        {
        }
    }
}

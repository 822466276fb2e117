/*
 * Adds a local cache for game prototypes to the park manager. On first load it asks the server for
 * prototypes and sends the cached checksum. If the server reports a match, the cached response is
 * used; otherwise the new response is written to the cache together with its checksum. Either way
 * the result then goes through the base handler, which loads the park.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Paths;

namespace GalsaNia.Quatatia.Park
{
    public abstract class CachedParkManager : BaseParkManager
    {
        /// <summary>
        /// Cache named "parkobjects". The prototypes are stored in it under the key "prototypes".
        /// </summary>
        private readonly SerializeCache<GetGamePrototypesResponse> _cache;

        public CachedParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, IEntityManager entityManager, IUserManager userManager, PathNetwork pathNetwork)
            : base(factory, messageBus, parkService, entityManager, userManager, pathNetwork)
        {
            _cache = new SerializeCache<GetGamePrototypesResponse>("parkobjects");
        }

        /// <summary>
        /// Returns true on both paths, so the base Initialize never sends its own request with an
        /// empty checksum.
        /// </summary>
        protected override bool InitializeTemplates()
        {
            if(base.InitializeTemplates() == false)
            {
                string checksum = null;
                checksum = _cache.GetChecksum("prototypes");
                _parkService.getGamePrototypes.Call(getGamePrototypes_OnComplete, OnError, checksum);
                return true;
            }
            return true;
        }

        protected override void getGamePrototypes_OnComplete(GetGamePrototypesResponse prototypesResponse)
        {
            // On a checksum match, the response read from the cache replaces the server's reply.
            if (prototypesResponse.ChecksumMatches)
            {
                Logger.Log("[Cache]Reading game prototypes from cache.", LogLevel.Info);
                prototypesResponse = _cache.Read("prototypes").Data;
            }
            else
            {
                Logger.Log("[Cache]No game prototypes in cache or checksum doesnt match.", LogLevel.Debug);
                _cache.Write("prototypes", prototypesResponse, prototypesResponse.Checksum);
            }
            base.getGamePrototypes_OnComplete(prototypesResponse);
        }
    }
}

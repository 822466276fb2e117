/*
 * Adds a local cache to the chunked localization download. Each request sends the checksum stored
 * for the current chunk. When the server reports a match, the chunk is read from the cache;
 * otherwise the received chunk is used and written back with its new checksum. Chunks are cached
 * under the identifier built from chunk size and offset.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Services
{
    using Core.Messages;

    public class CachedLocalization : Localization
    {
        private readonly SerializeCache<AnnoyingIosHashtable> _cache;

        public CachedLocalization(UtilService utilService, IMessageBus messageBus)
            : base(utilService, messageBus)
        {
            _cache = new SerializeCache<AnnoyingIosHashtable>("localization");
        }


        protected override AnnoyingIosHashtable GetData(GetLocalizationTableResponse response)
        {
            AnnoyingIosHashtable loca;
            // GetCurrentIdentifier still names this chunk here, because the base class advances
            // the offset only after GetData returns; e.g. the second 1000-entry chunk is read and
            // written under "1000_1000".
            if (response.ChecksumMatches)
            {
                Logger.Log("[Cache]Using loca chunk from cache: " + GetCurrentIdentifier(), LogLevel.Debug);
                CacheData<AnnoyingIosHashtable> cacheData = _cache.Read(GetCurrentIdentifier());
                loca = cacheData.Data;
            }
            else
            {
                Logger.Log("[Cache]Loca chunk could not be loaded from cache: " + GetCurrentIdentifier() +
                           ", Checksum Matches: " + response.ChecksumMatches, LogLevel.Warning);
                loca = response.Loca;
                _cache.Write(GetCurrentIdentifier(), response.Loca, response.Checksum);
            }
            return loca;
        }

        protected override void LoadTablePart(string language)
        {
            string currentIdentifier = GetCurrentIdentifier();
            string checksum = _cache.GetChecksum(currentIdentifier);
            _utilService.GetLocalizationPart(LOCA_CHUNK_SIZE, _nextChunk, language, checksum);
        }
    }
}

/*
 * Declares three calls on the "util" service, each with a wrapper method that queues the call
 * without callbacks. Answers therefore reach the subscribers of the call's OnComplete or OnError.
 * Each wrapper passes its arguments to PrepareMessage in the order of its own parameters.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices
{
    /// <summary>
    /// Calls of the "util" service: the localization table and the game constants.
    /// </summary>
    public class UtilService : BaseService
    {
        public readonly UpJsonCall<GetLocalizationTableResponse> getLocalizationPart;
        public readonly UpJsonCall<GetLocalizationResponse> getLocalization;
        public readonly UpJsonCall<GetGameConstantsTableResponse> getGameConstantsTable;

        public UtilService(IRemoteServices remoting)
            : base(remoting, "util")
        {
            getLocalizationPart = new UpJsonCall<GetLocalizationTableResponse>(this, "getLocalizationPart");
            getLocalization = new UpJsonCall<GetLocalizationResponse>(this, "getLocalization");
            getGameConstantsTable = new UpJsonCall<GetGameConstantsTableResponse>(this, "getGameConstantsTable");
        }

        /// <summary>
        /// Asks for count entries from offset on; a checksum the server still has answers with
        /// ChecksumMatches.
        /// </summary>
        public void GetLocalizationPart(int count, int offset, string language, string checksum)
        {
            WebMessage message = RemoteServices.CreateMessage();
            // Calling with count 500 and offset 1000 asks for entries 1000 to 1499. The order
            // count, offset, language, checksum is the order the parameters go on the wire.
            getLocalizationPart.PrepareMessage(message, count, offset, language, checksum);
            RemoteServices.QueueMessage(getLocalizationPart, message);
        }

        public void GetLocalization(string key, string language)
        {
            WebMessage message = RemoteServices.CreateMessage();
            // The key is sent before the language.
            getLocalization.PrepareMessage(message, key, language);
            RemoteServices.QueueMessage(getLocalization, message);
        }

        public void GetGameConstantsTable()
        {
            WebMessage message = RemoteServices.CreateMessage();
            // No arguments are given, so the message goes out with an empty Params array.
            getGameConstantsTable.PrepareMessage(message);
            RemoteServices.QueueMessage(getGameConstantsTable, message);
        }
    }
}

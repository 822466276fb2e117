/*
 * Declares two calls on the "park" service and no wrapper methods. Callers pass their own
 * callbacks to Call, which files them under the message id, so only that caller receives the
 * answer and the events stay silent.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices
{
    /// <summary>
    /// Calls of the "park" service; callers send them with UpJsonCall.Call.
    /// </summary>
    public class ParkService : BaseService
    {
        public readonly UpJsonCall<GetGamePrototypesResponse> getGamePrototypes;
        public readonly UpJsonCall<GetCompleteParkOfUserResponse> getCompleteParkOfUser;

        public ParkService(IRemoteServices remoting)
            : base(remoting, "park")
        {
            getGamePrototypes = new UpJsonCall<GetGamePrototypesResponse>(this, "getGamePrototypes");
            getCompleteParkOfUser = new UpJsonCall<GetCompleteParkOfUserResponse>(this, "getCompleteParkOfUser");
        }
    }
}

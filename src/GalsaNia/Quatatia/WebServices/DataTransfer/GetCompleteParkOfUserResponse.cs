using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    /// <summary>
    /// A user's whole park, answered by park.getCompleteParkOfUser.
    /// </summary>
    public class GetCompleteParkOfUserResponse
    {
        public VOPark park;
    }
}

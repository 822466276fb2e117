/*
 * Result codes for friend messages; the values are explicit and not contiguous.
 */
namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper
{
    public enum FriendMessageResult
    {
        MESSAGE_RESULT_SUCCESS = 1,
        MESSAGE_RESULT_ERROR_SPAM = 6,
        MESSAGE_RESULT_ERROR_DOUBLE = 7
    }
}

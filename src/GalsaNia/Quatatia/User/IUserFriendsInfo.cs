/*
 * Holds one settable int, MaxFriendSlots.
 */
namespace GalsaNia.Quatatia.User
{
  public interface IUserFriendsInfo
  {
    int MaxFriendSlots { get; set; }
  }
}

/*
 * Bus message carrying a block or release command for swipe controls, identified by its Type
 * string.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Helper
{
  public class SwipeControlMessage : MessageBase
  {
    /// <summary>
    /// ReliableSwipeControlSystem compares Type against these two constants and ignores any other
    /// value.
    /// </summary>
    public const string BLOCK_SWIPECONTROLS = "block";
    public const string RELEASE_SWIPECONTROLS = "release";

    public SwipeControlMessage(object sender, string type) : base (sender)
    {
      Type = type;
    }

    public string Type { get; set; }
  }
}

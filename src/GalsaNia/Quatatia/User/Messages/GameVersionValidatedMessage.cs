/*
 * Published with the result of the game version check; VersionValid is false when the client
 * version was rejected.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.User.Messages
{
    public class GameVersionValidatedMessage : MessageBase
    {
        public bool VersionValid { get; private set; }
        
        public GameVersionValidatedMessage(object sender, bool versionValid) : base(sender)
        {
            VersionValid = versionValid;
        }
    }
}

/*
 * Bus message that HighscoresManager publishes after replacing its cached tables with a server
 * response.
 */
using GalsaNia.Core.Messages;

namespace Quatatia.Modules.Container.highscores.messages
{
    public class HighscoresChangedMessage : MessageBase
    {
        public HighscoresChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}

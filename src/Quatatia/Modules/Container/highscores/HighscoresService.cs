/*
 * Wraps the remote "getUserHighscores" call. GetHighscores creates a message, lets the call
 * prepare it and queues it. The typed response is delivered through GetHighscoresCall.OnComplete.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace Quatatia.Modules.Container.highscores
{
    public class HighscoresService : BaseService
    {
        public UpJsonCall<GetHighscoresResponse> GetHighscoresCall;

        public HighscoresService(IRemoteServices remoting, string name)
            : base(remoting, "Highscores")
        {
            GetHighscoresCall = new UpJsonCall<GetHighscoresResponse>(this, "getUserHighscores");
        }

        public void GetHighscores()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            GetHighscoresCall.PrepareMessage(msg);
            RemoteServices.QueueMessage(GetHighscoresCall, msg);
        }
    }
}

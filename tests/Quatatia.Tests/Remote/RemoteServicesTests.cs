/*
 * Makes real calls from a game service through RemoteServices and the message queue to a running
 * server, waiting with RunUntil for the answer. One call succeeds, and its answer arrives already
 * read as the call's result type. The other is refused, and the test follows its error to the
 * call's own callback and on to the bus.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.EvoLevel;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Remote
{
    // One call of a game service through RemoteServices, the queue and the server stand-in, back
    // to its UpJsonCall.
    [Collection(StaticState.Name)]
    public class RemoteServicesTests
    {
        [Fact]
        public void TheAnswerReachesOnCompleteReadAsTheCallsType()
        {
            using (var game = new GameServices(withServer: true))
            {
                var service = game.Get<EvoLevelService>();
                List<VOEvoLevel> levels = null;
                // The OnComplete event gets the answer already read into a list of VOEvoLevel, not
                // raw JSON.
                service.getEvoLevels.OnComplete += answer => levels = answer;

                service.GetEvoLevels();
                game.RunUntil(() => levels != null);

                // data.json: evo_levels with population limits 10, 15, 20.
                Assert.Equal(new[] { 10, 15, 20 }, levels.Select(l => l.PopulationLimit));
            }
        }

        [Fact]
        public void ARefusedCallReachesItsErrorCallbackWithCodeAndMessageAndEndsTheSession()
        {
            using (var game = new GameServices(withServer: true))
            {
                var park = game.Get<ParkService>();
                var terminated = new List<TerminateGameMessage>();
                game.Get<IMessageBus>().Subscribe<TerminateGameMessage>(terminated.Add);
                WebError error = null;
                var completed = false;
                var eventErrors = 0;
                // Counts errors raised on the event, to prove that a Call with its own error
                // callback bypasses it.
                park.getCompleteParkOfUser.OnError += e => eventErrors++;

                // The stand-in knows one user only.
                park.getCompleteParkOfUser.Call(r => completed = true, e => error = e, "user_2");
                game.RunUntil(() => error != null);

                // Code and message are the ones the server sent back for the refusal.
                Assert.Equal(2, error.code);
                Assert.Equal("unknown user user_2", error.message);
                Assert.False(completed);
                // A Call's answer goes to its own callbacks only.
                Assert.Equal(0, eventErrors);
                // Besides reaching the callback, the refusal ends the session with a single
                // TerminateGameMessage.
                Assert.Equal(TerminateError.CriticalCommunicationFault, Assert.Single(terminated).ErrorType);
            }
        }
    }
}

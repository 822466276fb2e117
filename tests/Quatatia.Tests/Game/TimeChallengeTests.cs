using Alvario.Stonies.Modules.TimeChallenge;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.User;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Game
{
    // At the start, a user whose data holds a running event (already told) starts with it; the user data's
    // events are read with the templates, so the initializer takes the templates first.
    [Collection(StaticState.Name)]
    public class TimeChallengeTests
    {
        [Fact]
        public void AUserWithARunningEventStartsWithIt()
        {
            using (var game = new GameServices(withServer: true))
            {
                Play.ForgetEarlierGames();
                // An event whose template the server no longer has is left out; the events after it still load.
                Play.Add(game.Server.State.User["time_challenges"], "{\"template_id\":\"tc_ended\",\"state\":0,\"time_left\":3600,\"user_notified\":true}");
                Play.Add(game.Server.State.User["time_challenges"], "{\"template_id\":\"tc_gift\",\"state\":0,\"time_left\":3600,\"user_notified\":true}");
                var users = game.Get<IUserManager>();
                var challenges = game.Get<ITimeChallengeManager>();

                game.Get<IInitializer>().InitializeAll();
                Play.RunUntil(game, () => users.IsInitialized && ((IInitializable)challenges).IsInitialized);

                Assert.NotNull(challenges.GetChallenge("tc_gift"));
            }
        }
    }
}

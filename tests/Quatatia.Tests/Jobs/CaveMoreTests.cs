using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User;
using Quatatia.Modules.Container.highscores;
using Quatatia.Modules.Container.highscores.messages;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CaveMoreTests
    {
        private readonly StartedGame _game;

        public CaveMoreTests(StartedGame game)
        {
            _game = game;
        }

        // Job 39: the highscores chamber asks for a ranking; the server's rankings arrive and the user stands in
        // the ranking among the friends, with the name and evolevel of the server.
        [Fact]
        public void TheHighscoresOfTheServerArriveAndHoldTheUser()
        {
            var highscores = _game.Get<IHighscoresManager>();
            bool changed = false;
            var bus = _game.Get<IMessageBus>();
            var token = bus.Subscribe<HighscoresChangedMessage>(m => changed = true);

            highscores.GetHighscores(HighscoresType.Build, HighscoresFilter.Friends);
            _game.RunUntil(() => changed);
            bus.Unsubscribe(token);

            var entry = highscores.GetHighscores(HighscoresType.Build, HighscoresFilter.Friends).Entries.Single(e => e.Name == _game.Get<IUserManager>().User.Username);
            Assert.Equal(_game.Get<IUserManager>().User.Username, entry.Name);
            Assert.Equal((int)_game.Server.State.User["evolevel"], entry.EvoLevel);
            Assert.Equal(1, entry.Rank);
        }
    }
}

using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Rewards;
using Quatatia.Modules.Boost;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CaveTests
    {
        private readonly StartedGame _game;

        public CaveTests(StartedGame game)
        {
            _game = game;
        }

        // Job 40: a boost reward (as paintings and events grant them) shortens the work at its kind
        // of working place: a boost of 0.2 leaves 0.8 of the time, and a second one compounds.
        [Fact]
        public void ABoostRewardSpeedsUpItsKindOfWorkingPlace()
        {
            var boosts = _game.Get<IBoostManager>();
            var kind = WorkingPlaceType.ANIMAL_COLLECT;
            float before = boosts.GetBoostForWorkingPlace(kind);
            var boost = new VOReward { Type = RewardType.Boost, Params = new Dictionary<string, string> { { "boost_type", "animal_collect" }, { "factor", "0.2" } } };

            _game.Get<IRewardManager>().GrantRewards(new List<VOReward> { boost });
            Assert.Equal(before * 0.8f, boosts.GetBoostForWorkingPlace(kind), 4);
            _game.Get<IRewardManager>().GrantRewards(new List<VOReward> { boost });
            Assert.Equal(before * 0.64f, boosts.GetBoostForWorkingPlace(kind), 4);
            Assert.Equal(1f, boosts.GetBoostForWorkingPlace(WorkingPlaceType.FIELD));
        }
    }
}

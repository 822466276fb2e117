using System;
using System.Linq;
using System.Text.Json.Nodes;
using Alvario.Stonies.Modules.TimeChallenge;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.Batches;
using Quatatia.Player;
using Quatatia.Tests.Support;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class ProgressTests
    {
        private readonly StartedGame _game;

        public ProgressTests(StartedGame game)
        {
            _game = game;
        }

        private int Count(string productId)
        {
            return _game.Get<IProductManager>().GetProductCount(productId);
        }

        private JsonObject ServerStoryTask(string id)
        {
            return _game.Server.State.User["story_tasks"].AsArray().SelectMany(t => ((t["Tasks"] as JsonArray) ?? new JsonArray()).Prepend(t))
                .Single(t => (string)t["story_task_id"] == id).AsObject();
        }

        // A quest of an epoch is done once its goal is met (two flints collected); the server
        // records it and its reward arrives in the warehouse on both sides.
        [Fact]
        public void AStoryTaskIsDoneWhenItsGoalIsMetAndGrantsItsReward()
        {
            var tasks = _game.Get<IStoryTaskManager>();
            Assert.True(tasks.IsStoryTaskActive("story_02_a"));
            int wood = Count("product_wood"), serverWood = _game.Server.State.ProductCount("product_wood");

            var statistics = _game.Get<IStatistics>();
            statistics.IncrementStat("product_flint_collected", 1);
            Assert.False(tasks.IsStoryTaskDone("story_02_a"));
            statistics.IncrementStat("product_flint_collected", 1);

            _game.RunUntil(() => ServerStoryTask("story_02_a")["finished_time"] != null);
            Assert.True(tasks.IsStoryTaskDone("story_02_a"));
            Assert.Equal(wood + 3, Count("product_wood"));
            Assert.Equal(serverWood + 3, _game.Server.State.ProductCount("product_wood"));
        }

        // The epoch's last quest done (an amber collected) closes the epoch: the evo level rises and its
        // objects unlock, in the game and on the server; its popup's "go to epoch view" opens the story task window.
        [Fact]
        public void ClosingAnEpochRaisesTheEvoLevelAndShowsTheEpochView()
        {
            var user = _game.Get<IUserManager>().User;
            int level = user.EvoLevel, serverLevel = (int)_game.Server.State.User["evolevel"];

            var popup = Acts.Popups(_game, () => _game.Get<IStatistics>().IncrementStat("product_amber_collected", 1), p => p.PopupType == typeof(NewEpochUnlockedNotification)).Single();
            _game.RunUntil(() => ServerStoryTask("story_01")["finished_time"] != null);

            Assert.Equal(level + 1, user.EvoLevel);
            Assert.Equal(serverLevel + 1, (int)_game.Server.State.User["evolevel"]);
            Assert.True(_game.Get<IUnlockManager>().IsObjectUnlocked("building_totem"));
            Assert.Contains(_game.Server.State.User["unlocked_objects"].AsArray(), o => (string)o == "building_totem");
            Acts.Press(_game, popup, 1);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<StoryTaskWindow>() != null);
            UnityEngine.Object.FindObjectOfType<StoryTaskWindow>().OnCloseClicked();
            Acts.CloseAllPopups(_game);
        }

        // Every minute of play the park's simulation step goes to the server, which keeps
        // the time of the step, and its answer comes back to the managers.
        [Fact]
        public void EachMinuteTheParkSimulationStepReachesTheServer()
        {
            var state = _game.Server.State;
            state.Park["last_sim_update"] = 0;

            _game.PlayOneSimulationStep();
            // An answer to a step sent before the reset may come first: then the next step is the test's.
            if (state.Park["last_sim_update"].ToJsonString() == "0")
            {
                _game.PlayOneSimulationStep();
            }

            Assert.True(long.Parse(state.Park["last_sim_update"].ToJsonString()) >= DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60);
        }

        // A gift event the server starts comes with the simulation step: the player is told with its popup,
        // its start reward arrives in the game and on the server, and the popup's OK collects the event there.
        [Fact]
        public void AGiftEventComesWithTheSimulationStepGrantsItsStartRewardAndIsCollected()
        {
            var state = _game.Server.State;
            Func<JsonObject> serverEvent = () => (JsonObject)state.User["time_challenges"].AsArray().SingleOrDefault(c => (string)c["template_id"] == "tc_gift");
            state.User["time_challenges"].AsArray().Add(JsonNode.Parse("{\"template_id\":\"tc_gift\",\"state\":0,\"time_left\":3600,\"user_notified\":false}"));
            int berries = Count("product_berries"), serverBerries = state.ProductCount("product_berries");

            var popup = Acts.Popups(_game, _game.PlayOneSimulationStep, p => p.PopupType == typeof(TimedGiftChallengeInfoNotification)).Single();
            _game.RunUntil(() => (bool)serverEvent()["user_notified"] && Count("product_berries") == berries + 5);
            Assert.Equal(serverBerries + 5, state.ProductCount("product_berries"));

            Acts.Press(_game, popup);
            _game.RunUntil(() => (int)serverEvent()["state"] == TimeChallengeState.STATE_COLLECTED);
            Assert.Equal(TimeChallengeState.STATE_SUCCESS, _game.Get<ITimeChallengeManager>().GetChallenge("tc_gift").Data.State);
            Acts.CloseAllPopups(_game);
        }

        // When the game loses focus it stops its clock and tells the server when it went away; when it
        // regains focus it runs on and tells the server again, with the time it went away.
        [Fact]
        public void LosingAndRegainingFocusTellsTheServerWhenTheGameWentAway()
        {
            var batch = _game.Get<IBatchManager>().LazyBatch.Entries;
            Func<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>> sent =
                () => batch.Select(e => e.Data).Where(d => ((string)d["command_name"]).StartsWith("focusChanged")).ToList();

            Engine.SendApplicationFocus(false);
            Assert.Equal(0f, Time.timeScale);
            Engine.SendApplicationFocus(true);
            Assert.Equal(1f, Time.timeScale);

            Assert.Equal(new object[] { "focusChangedBackground", "focusChangedForeground" }, sent().Select(d => d["command_name"]));
            Assert.Equal(sent()[0]["timestamp"], sent()[1]["timestamp"]);
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.InRange(Convert.ToInt64(sent()[0]["timestamp"]), now - 60, now);
            _game.RunUntil(() => sent().Count == 0);
        }

        // Back after more than half an hour away, the game starts afresh: the loading screen shows, the user
        // and the park come again from the server with what changed there meanwhile, and the player starts the game
        // with the loading screen's button as at the first start.
        [Fact]
        public void AfterALongAbsenceTheGameStartsAfreshFromTheServer()
        {
            var bus = _game.Get<IMessageBus>();
            var loaded = false;
            var token = bus.Subscribe<CompleteParkHandledMessage>(m => loaded = true);
            int wood = Count("product_wood");

            Engine.SendApplicationFocus(false);
            Engine.PassRealTime(31 * 60);
            _game.Server.State.AddProduct("product_wood", 2);
            Engine.SendApplicationFocus(true);

            var loadingScreen = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
            _game.RunUntil(() => loaded && loadingScreen.SkipButton.gameObject.activeInHierarchy);
            Host.Click(loadingScreen.SkipButton);
            _game.RunUntil(() => !loadingScreen.gameObject.activeSelf);
            bus.Unsubscribe(token);
            Assert.Equal(wood + 2, Count("product_wood"));
            Assert.Equal(_game.Server.State.ProductCount("product_wood"), Count("product_wood"));
        }
    }
}

using System.Collections.Generic;
using AnimationsSystem;
using GalsaNia.Animations;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Game
{
    // The animation chain of a park object as ParkRenderComponent wires it: an AnimationModule around the
    // prefab's controller, which plays its clips on the Mecanim player beside it; frames of 1/30 s.
    [Collection(Support.StaticState.Name)]
    public class AnimationTests
    {
        private static AnimationModule Animated<T>(string name, out T controller, params AnimationClip[] clips) where T : AutoAnimationController
        {
            var resources = new AnimationResourceProvider(name);
            foreach (var clip in clips)
            {
                resources.Assets.Add(clip);
            }
            var gameObject = new GameObject(name);
            var player = gameObject.AddComponent<SimpleMecanimAnimationPlayer>();
            controller = gameObject.AddComponent<T>();
            var module = new AnimationModule();
            module.SetController(controller);
            controller.Initialize(player, resources, new SimpleAutoAnimationFilter());
            return module;
        }

        private static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        private static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        [Fact]
        public void AnActivityLoopsUntilReplacedAndEachRequestLearnsHowItEnded()
        {
            Engine.Reset();
            AutoAnimationController controller;
            var worker = Animated("worker", out controller, Clip("working", 1f), Clip("cheer", 0.5f));
            var results = new List<string>();
            AnimationCompleteCallback record = r => results.Add(r.AdditionalInfo + ":" + r.AnimResult);

            // The activity's clip plays, and plays again while nothing else is asked for.
            worker.SetActivity("working");
            Frames(2);
            Assert.Equal("working", controller.CurrentPlaybackItem.Name);
            var first = controller.CurrentPlaybackItem;
            Frames(35);
            Assert.Equal("working", controller.CurrentPlaybackItem.Name);
            Assert.NotSame(first, controller.CurrentPlaybackItem);

            // A clip is queued after the running one and reported once played.
            controller.PlayAnimation("cheer", record, "cheered");
            Frames(60);
            Assert.Equal(new[] { "cheered:FINISHED" }, results);

            // An activity without a clip is reached at once, reported on the next frame.
            controller.SetActivity("sleeping", record, "asleep");
            Assert.Single(results);
            Frames(1);
            Assert.Equal("asleep:GOAL_REACHED", results[1]);

            // A new activity drops what was queued, whose requests learn they were aborted.
            controller.PlayAnimation("cheer", record, "dropped");
            controller.SetActivity("working", record, "working again");
            Frames(1);
            Assert.Equal("dropped:ABORTED", results[2]);
            Frames(35);
            Assert.Equal("working again:GOAL_REACHED", results[3]);
        }

        [Fact]
        public void AWorkingPlaceFollowsItsWorkersClipsUntilItShowsAStateOfItsOwn()
        {
            Engine.Reset();
            AutoAnimationController master;
            SlaveAutoAnimationController slave;
            var worker = Animated("worker", out master, Clip("working", 1f), Clip("cheer", 0.5f));
            var place = Animated("workshop", out slave, Clip("working", 1f), Clip("done", 0.5f));

            // As a working place is tied to the worker that uses it.
            place.SetMasterController(master);
            worker.SetActivity("working");
            Frames(3);
            Assert.Equal("working", slave.CurrentPlaybackItem.Name);
            Assert.Same(master, slave.Master);

            // A clip the place has none of is not followed.
            master.AbortCurrentAnimation(0f);
            master.PlayAnimation("cheer");
            Frames(3);
            Assert.Equal("cheer", master.CurrentPlaybackItem.Name);
            Assert.NotEqual("cheer", slave.CurrentPlaybackItem == null ? null : slave.CurrentPlaybackItem.Name);

            // Its own state ends the following.
            place.SetVisualState("done");
            Assert.Null(slave.Master);
            Frames(40);
            Assert.Equal("working", master.CurrentPlaybackItem.Name);
            Assert.NotEqual("working", slave.CurrentPlaybackItem == null ? null : slave.CurrentPlaybackItem.Name);
        }
    }
}

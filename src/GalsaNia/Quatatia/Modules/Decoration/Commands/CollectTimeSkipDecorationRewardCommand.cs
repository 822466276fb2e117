/*
 * Sends a time-skip decoration's reward collection to the server and applies its effect locally.
 * The transfer data names both the decoration and the target park object. On execution the first
 * pending reward is granted to the target's time-skip module and the use counter goes up. A dust
 * particle effect is then published at the centre of the decoration's occupied cells, and a
 * TimeskipUsedMessage announces the use.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Decoration.Scripts;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.TimeSkip;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Decoration.Commands
{

    public class CollectTimeSkipDecorationRewardCommand : AbstractCommand
    {

        TimeSkipDecoDataProvider _dataProvider;

        GameEntity _target;

        public CollectTimeSkipDecorationRewardCommand(TimeSkipDecoDataProvider dataProvider, GameEntity target)
        {
            _dataProvider = dataProvider;
            _target = target;
        }

        public override string CommandName
        {
            get { return "collectDecorationTimeSkipReward"; }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("instance_id", _dataProvider.Id);
            data.Add("target_instance_id", _target.GetModule<ParkObjectDataProvider>().Id);
        }

        protected override void ExecuteCommand()
        {
            // First() throws on an empty list, so next_rewards must hold at least one reward when
            // this runs, and the target entity must carry an ITimeSkipable module.
            ServiceLocator.Instance.GetService<IRewardManager>()
                          .GrantTimeSkipReward(_dataProvider.Data.next_rewards.First(),
                                               _target.GetModule<ITimeSkipable>());
            _dataProvider.Data.times_used++;

            // spawn particle effects
            Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);

            float x, z;
            _dataProvider.Owner.Spatial.OccupiedCells.CalcBarycenter(out x, out z);

            // The barycenter (x, z) maps to (x, 0, -z) and is then shifted by the fixed offset;
            // for x = 3 and z = 4 the effect spawns at (3.5, -0.5, -4.5).
            Vector3 origin = new Vector3(x, 0.0f, -z) + new Vector3(0.5f, -0.5f, -0.5f);
            EffectMessage effectMsg =
                new EffectMessage(
                    this, new ParticleVisualEffect(origin, scale, "DustEffect"));
            _messageBus.Publish(effectMsg);

            // Published after times_used is incremented, so listeners see the updated count.
            _messageBus.Publish(new TimeskipUsedMessage(this, _dataProvider));
        }

    }
}

/*
 * Counts collected decoration rewards: each DecoRewardCollectedMessage raises Progress by one, and
 * InitParam reads no parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Decoration;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class CollectDecoRewardCondition : TutorialCondition
    {
        public CollectDecoRewardCondition( int id, IMessageBus bus) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param )
        {
            // No parametrization available yet.
        }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<DecoRewardCollectedMessage>( OnRewardCollected ) );
        }

        protected override void Deinit()
        {
        }

        private void OnRewardCollected( DecoRewardCollectedMessage msg )
        {
            // Every message counts, and no reward type or source is checked.
            Progress++;
        }
    }
}

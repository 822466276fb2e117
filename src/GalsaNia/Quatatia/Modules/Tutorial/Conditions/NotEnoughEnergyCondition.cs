/*
 * Counts failed attempts for lack of energy: each NotEnoughEnergyMessage adds one to Progress, and
 * InitParam reads no parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Energy;


namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class NotEnoughEnergyCondition : TutorialCondition
    {
        public NotEnoughEnergyCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<NotEnoughEnergyMessage>( OnEnergyMissing ) );
            Subscribed( _bus.Subscribe<EnergyChangedMessage>( OnEnergyChanged ) );
        }

        protected override void Deinit()
        {
        }

        private void OnEnergyMissing( NotEnoughEnergyMessage msg )
        {
            Progress++;
        }

        private void OnEnergyChanged( EnergyChangedMessage msg )
        {
            // Energy changes leave Progress as it is; they only call FireProgress.
            FireProgress();
        }
    }
}

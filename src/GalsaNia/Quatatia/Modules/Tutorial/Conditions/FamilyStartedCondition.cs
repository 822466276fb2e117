/*
 * Counts family starts: every FamilyStartedMessage adds one to Progress through the handler
 * OnFamilySelected, with no filter, and InitParam reads no parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Family;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class FamilyStartedCondition : TutorialCondition
    {
        public FamilyStartedCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<FamilyStartedMessage>( OnFamilySelected ) );
        }

        protected override void Deinit()
        {
        }

        private void OnFamilySelected( FamilyStartedMessage msg )
        {
            Progress++;
        }
    }
}

/*
 * Counts family selections: every FamilySelectedMessage adds one to Progress, with no filter, and
 * InitParam reads no parameters.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Family;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class FamilySelectedCondition : TutorialCondition
    {
        public FamilySelectedCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<FamilySelectedMessage>( OnFamilySelected ) );
        }
        
        protected override void Deinit()
        {
        }

        private void OnFamilySelected(FamilySelectedMessage msg)
        {
            Progress++;
        }
    }
}

/*
 * Counts openings of the employee context menu: each EmployeeContextMenuOpenedMessage adds one to
 * Progress, with no filter, and InitParam reads no parameters.
 */
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class OpenInventoryCondition : TutorialCondition
    {
        public OpenInventoryCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<EmployeeContextMenuOpenedMessage>( OnContextMenuOpened ) );
        }

        protected override void Deinit()
        {
        }

        private void OnContextMenuOpened(EmployeeContextMenuOpenedMessage msg)
        {
            Progress++;
        }
    }
}

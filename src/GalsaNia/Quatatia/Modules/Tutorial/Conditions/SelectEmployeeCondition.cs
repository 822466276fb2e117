/*
 * Counts employee selections. If the park is already initialized, Init sets Progress to the number
 * of employees whose data provider is marked Selected. Each EmployeeSelectedMessage then adds one.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class SelectEmployeeCondition : TutorialCondition
    {
        public SelectEmployeeCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param ) { }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<EmployeeSelectedMessage>(OnEmployeeSelected));
            // This will enable to start the tutorial with .EntityInPark.
            if ( ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.IsInitialized )
            {
                var result = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType( GameEntityTypeStone.EMPLOYEES );
                // For example, one employee already selected at activation gives Progress 1 at
                // once, instead of waiting for a new selection message.
                Progress = result.Count( e => e.GetModule<EmployeeDataProvider>().Selected );
            }
        }
       
        protected override void Deinit()
        {
        }

        private void OnEmployeeSelected(EmployeeSelectedMessage msg)
        {
            // Every selection message counts, whichever employee it concerns.
            Progress++;
        }
    }
}

/*
 * Tracks, as a single step of progress, whether the first building that has an
 * ExtensionBuildingDataProvider is charged. Init subscribes to charge messages and park-handled
 * messages. If the park is already initialized, Init also reads the current state at once, and
 * later park-handled messages read it again. CheckProgress assigns an absolute 0 or 1, while a
 * charge message only adds one, so a later park update can set the value back to 0.
 */
using System;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extensions.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ChargeExtensionBuildingCondition : TutorialCondition
    {
        public ChargeExtensionBuildingCondition(int id, IMessageBus bus) : base(id, bus, 1) { }

        public override void InitParam( IGraphSerializer param )
        {
            // No parametrization available yet.
        }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<BuildingChargedMessage>( OnBuildingCharged ) );
            Subscribed( _bus.Subscribe<CompleteParkHandledMessage>( OnParkHandled ) );
            // Without this check, a building charged before activation would count only after the
            // next park-handled message.
            if ( ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.IsInitialized )
            {
                CheckProgress();
            }
        }

        protected override void Deinit()
        {
        }

        private void CheckProgress()
        {
            // Only the first building with the extension module is checked; any further ones are
            // ignored.
            var building = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType( GameEntityTypeStone.BUILDINGS )
                .Where( e => e.GetModule<ExtensionBuildingDataProvider>() != null ).FirstOrDefault();

            // If no building has the extension module, Progress is left as it was.
            if ( building != null )
            {
                Progress = building.GetModule<BuildingDataProvider>().Data.charged ? 1 : 0;
            }
        }

        private void OnParkHandled( CompleteParkHandledMessage msg )
        {
            // This will enable to check Progress each time that a Park has been changed.
            CheckProgress();
        }

        private void OnBuildingCharged( BuildingChargedMessage msg )
        {
            // No building is checked here: any charge message adds one.
            Progress++;
        }
    }
}

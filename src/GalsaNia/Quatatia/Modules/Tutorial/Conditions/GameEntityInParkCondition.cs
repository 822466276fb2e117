/*
 * Tracks how many park entities of one configured type and template id exist. The count is set
 * absolutely when activation happens after the park is initialized, and again on every
 * CompleteParkHandledMessage. Between those recounts, each GameEntityBuiltMessage for a matching
 * entity adds one. An amount parameter sets _target.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class GameEntityInParkCondition : TutorialCondition
    {
        private GameEntityTypeStone _type;
        private string _id;

        public GameEntityInParkCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target) {}

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "type")
            {
                _type = (GameEntityTypeStone)(GameEntityType)param.GetAttribute("value", string.Empty);
            }
            if (param.GetAttribute("name", string.Empty) == "id")
            {
                _id = param.GetAttribute("value", string.Empty);
            }
            if (param.GetAttribute("name", string.Empty) == "amount")
            {
                // int.Parse throws if the amount value is not an integer.
                _target = int.Parse( param.GetAttribute( "value", string.Empty ) );
            }
        }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<GameEntityBuiltMessage>( OnEntityBuilt ) );
            Subscribed( _bus.Subscribe<CompleteParkHandledMessage>( OnParkHandled ) );
            // This will enable to start the tutorial with .EntityInPark.
            if ( ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.IsInitialized )
            {
                var result = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType( _type );
                // Counts the entities of _type whose template id equals _id: three matching
                // entities already placed give Progress 3 before any build message arrives.
                Progress = result.Count( e => e.GetModule<ParkObjectDataProvider>().Template.id == _id );
            }
        }

        protected override void Deinit()
        {
        }

        private void OnParkHandled(CompleteParkHandledMessage msg)
        {
            // This will enable to check Progress each time that a Park has been changed.
            var result = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.GetEntitiesOfType( _type );
            // Recounting replaces the value built up by OnEntityBuilt, so after each park update
            // the entity manager's state wins.
            Progress = result.Count( e => e.GetModule<ParkObjectDataProvider>().Template.id == _id );
        }

        private void OnEntityBuilt( GameEntityBuiltMessage msg )
        {
            var parkObject = msg.GameEntity.GetModule<ParkObjectDataProvider>();

            // Types are compared as strings after converting _type through GameEntityType.
            if ( (string)parkObject.GameEntityType == (string)(GameEntityType)_type && parkObject.Template.id == _id )
            {
                Progress++;
            }
        }
    }
}

/*
 * Counts selections of park entities of one configured type and template id. InitParam fills the
 * type, the id and an optional amount from separate name/value pairs. Each
 * GameEntitySelectedMessage whose entity matches all of them adds one.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class EntityClickedCondition : TutorialCondition
    {
        private GameEntityTypeStone _type;
        private string _id;

        public EntityClickedCondition( int id, IMessageBus bus ) : base( id, bus, 1 ) { }

        protected override void Init()
        {
            Subscribed( _bus.Subscribe<GameEntitySelectedMessage>( OnGameEntitySelectedMessage ) );
        }

        protected override void Deinit()
        {
        }

        public override void InitParam( IGraphSerializer param )
        {
            if ( param.GetAttribute( "name", string.Empty ) == "type" )
            {
                _type = (GameEntityTypeStone)(GameEntityType)param.GetAttribute( "value", string.Empty );
            }
            if ( param.GetAttribute( "name", string.Empty ) == "id" )
            {
                _id = param.GetAttribute( "value", string.Empty );
            }
            if ( param.GetAttribute( "name", string.Empty ) == "amount" )
            {
                // The amount replaces _target; int.Parse throws if the value is not an integer.
                _target = int.Parse( param.GetAttribute( "value", string.Empty ) );
            }            
        }

        private void OnGameEntitySelectedMessage( GameEntitySelectedMessage msg )
        {
            var parkObjectDataProvider = msg.GameEntity.GetModule<ParkObjectDataProvider>();
            // All three must hold: a matching type, a template that is present, and a template id
            // equal to _id. An entity without a template never counts, and if no id was configured
            // only a null template id matches.
            if ( Equals( parkObjectDataProvider.GameEntityType, _type ) && parkObjectDataProvider.Template != null && parkObjectDataProvider.Template.id == _id )
            {
                Progress++;
            }
        }
    }
}

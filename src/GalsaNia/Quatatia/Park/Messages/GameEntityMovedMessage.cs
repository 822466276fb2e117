/*
 * Entity message that also carries the entity's previous and new cells in read-only fields; the @
 * prefix lets "new" be used as a parameter name.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameEntityMovedMessage : GameEntityMessage
    {
        public readonly Cell Old;
        public readonly  Cell New;

        public GameEntityMovedMessage( object sender, GameEntity ge, Cell old, Cell @new )
            : base( sender, ge )
        {
            Old = old;
            New = @new;
        }
    }
}

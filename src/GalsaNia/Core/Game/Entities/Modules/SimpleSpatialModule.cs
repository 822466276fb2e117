namespace GalsaNia.Core.Game.Entities.Modules
{
    // The spatial part of a walking character: its position changes in small steps every frame,
    // so only moves into another cell are reported.
    public class SimpleSpatialModule : SpatialModule
    {
        public SimpleSpatialModule(GameEntity owner) : base(owner)
        {
        }

        protected override bool ReportsMovesWithinCell
        {
            get { return false; }
        }
    }
}

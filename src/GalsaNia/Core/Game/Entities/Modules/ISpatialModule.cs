/*
 * Declares the position and footprint of an entity on the cell grid. Init sets the position and
 * the relative footprint, and MoveTo, Move, RotateAround and Flip change them afterwards. ToLocal
 * and ToGlobal convert cells between grid coordinates and coordinates relative to the entity's
 * cell.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public interface ISpatialModule
    {
        float X { get; }

        float Y { get; }

        Cell Cell { get; }

        Cell CenterCell { get; }

        CellSet OccupiedCells { get; }

        bool Flipped { get; }

        float Rotation { get; set; }

        float Scale { get; set; }

        void Init(int x, int y, CellSet occupation);

        void MoveTo(Cell cell);

        void MoveTo(float x, float y, float z = 0);

        void Move(int dx, int dy, int dz);

        void RotateAround(int pivotX, int pivotY, double degrees);

        void Flip();

        Cell ToLocal(Cell cell);

        Cell ToGlobal(Cell cell);

        bool Occupies(Cell cell);
    }
}

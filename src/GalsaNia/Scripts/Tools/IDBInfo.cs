/*
 * Database record with an identifier and a cell position.
 */
namespace GalsaNia.Scripts.Tools
{
    public interface IDBInfo
    {
        string identifier { get; set; }
        int cell_x { get; set; }
        int cell_y { get; set; }
    }
}

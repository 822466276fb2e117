/*
 * Node states for path finder debug output, each with a distinct power-of-two value.
 */
namespace Algorithms
{
    [AuthorAttribute("Sample, Robin")]
    public enum PathFinderNodeType
    {
        Start = 1,
        End = 2,
        Open = 4,
        Close = 8,
        Current = 16,
        Path = 32
    }
}

namespace Algorithms {

/// <summary>
/// Path Finder Node
/// </summary>
[AuthorAttribute("Sample, Robin")]
public struct PathFinderNode
{
    /// <summary>
    /// A struct. A copy read from an array or list must be stored back for field changes to last.
    /// </summary>
    public int F; // f = gone + heuristic
    public int G;
    public int H; // used in AStar heuristic
    public int X;
    public int Y;
    public int PX;
    public int PY;
}
}

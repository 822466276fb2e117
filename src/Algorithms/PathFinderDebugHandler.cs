/*
 * Callback signature that reports one path finder step with its coordinates, node type and costs.
 */
namespace Algorithms
{
    public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
}

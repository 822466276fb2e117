using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using PathGroups = GalsaNia.Quatatia.Modules.Paths.PathNetwork.PathGroups;

namespace Algorithms
{
    // A* over the grid of the path network. A cell can be entered when its groups share a flag
    // with the walking group; steps go to the eight neighbours, straight for 10 and diagonal for
    // 14, and a diagonal step needs both cells beside it open so that no corner is cut. The grid
    // is read where it lies, so later changes to it count.
    public class PathFinderFast
    {
        private const int StraightCost = 10;
        private const int DiagonalCost = 14;
        private const int SearchLimit = 100000;

        private static readonly int[,] _steps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };

        private readonly PathGroups[,] _grid;
        private readonly int _width;
        private readonly int _height;

        public PathFinderFast(PathGroups[,] grid)
        {
            _grid = grid;
            _width = grid.GetLength(0);
            _height = grid.GetLength(1);
        }

        // The path from end back to start, both included, or null when the end cannot be reached
        // within the search limit. The start is left even if it is closed itself.
        public List<PathFinderNode> FindPath(Cell start, Cell end, PathGroups group)
        {
            if (!IsInside(start.X, start.Y) || !IsOpen(end.X, end.Y, group))
            {
                return null;
            }

            var nodes = new Dictionary<int, PathFinderNode>();
            var closed = new HashSet<int>();
            var open = new PriorityQueue<int, int>();

            var first = new PathFinderNode { X = start.X, Y = start.Y, PX = start.X, PY = start.Y, G = 0, H = Estimate(start.X, start.Y, end) };
            first.F = first.H;
            nodes[Key(start.X, start.Y)] = first;
            open.Enqueue(Key(start.X, start.Y), first.F);

            while (open.Count > 0 && closed.Count < SearchLimit)
            {
                int key = open.Dequeue();
                if (!closed.Add(key))
                {
                    continue;
                }

                var current = nodes[key];
                if (current.X == end.X && current.Y == end.Y)
                {
                    return BuildPath(nodes, current);
                }

                for (int i = 0; i < _steps.GetLength(0); i++)
                {
                    int x = current.X + _steps[i, 0];
                    int y = current.Y + _steps[i, 1];
                    bool diagonal = _steps[i, 0] != 0 && _steps[i, 1] != 0;
                    if (!IsOpen(x, y, group) || closed.Contains(Key(x, y)))
                    {
                        continue;
                    }

                    if (diagonal && (!IsOpen(current.X + _steps[i, 0], current.Y, group) || !IsOpen(current.X, current.Y + _steps[i, 1], group)))
                    {
                        continue;
                    }

                    int g = current.G + (diagonal ? DiagonalCost : StraightCost);
                    PathFinderNode known;
                    if (nodes.TryGetValue(Key(x, y), out known) && known.G <= g)
                    {
                        continue;
                    }

                    var next = new PathFinderNode { X = x, Y = y, PX = current.X, PY = current.Y, G = g, H = Estimate(x, y, end) };
                    next.F = next.G + next.H;
                    nodes[Key(x, y)] = next;
                    open.Enqueue(Key(x, y), next.F);
                }
            }

            return null;
        }

        private List<PathFinderNode> BuildPath(Dictionary<int, PathFinderNode> nodes, PathFinderNode last)
        {
            var path = new List<PathFinderNode>();
            var node = last;
            path.Add(node);
            while (node.X != node.PX || node.Y != node.PY)
            {
                node = nodes[Key(node.PX, node.PY)];
                path.Add(node);
            }

            return path;
        }

        private bool IsInside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _width && y < _height;
        }

        private bool IsOpen(int x, int y, PathGroups group)
        {
            return IsInside(x, y) && (_grid[x, y] & group) != PathGroups.None;
        }

        private int Key(int x, int y)
        {
            return x * _height + y;
        }

        // Diagonal steps as far as both axes go, straight steps for the rest.
        private static int Estimate(int x, int y, Cell end)
        {
            int dx = Math.Abs(end.X - x);
            int dy = Math.Abs(end.Y - y);
            return DiagonalCost * Math.Min(dx, dy) + StraightCost * Math.Abs(dx - dy);
        }
    }
}

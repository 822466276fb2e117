/*
 * Compares two entity components by the world position of their transforms, for sorting them;
 * position z is ignored and both transforms are read on every call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders by world X descending, then Y ascending; equal positions return 0.
/// </summary>
public class GameEntityTransformPositionComparer : IComparer<GameEntityComponent>
{
    public int Compare(GameEntityComponent a, GameEntityComponent b)
    {
        Transform ta = null;
        Transform tb = null;
        if (ta == null)
        {
            ta = a.transform;
        }

        if (tb == null)
        {
            tb = b.transform;
        }

        // Example: x 5 sorts before x 2; at equal x, y 1 sorts before y 4.
        if (ta.position.x != tb.position.x)
        {
            return ta.position.x > tb.position.x ? -1 : 1;
        }

        return ta.position.y == tb.position.y ? 0 : (ta.position.y > tb.position.y ? 1 : -1);
    }
}

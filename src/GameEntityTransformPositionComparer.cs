using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders by world X descending, then Y ascending; equal positions never return 0, so the order is
/// not symmetric for ties.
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

        if (ta.position.x != tb.position.x)
        {
            return ta.position.x > tb.position.x ? -1 : 1;
        }

        return ta.position.y > tb.position.y ? 1 : -1;
    }
}

/*
 * A path waypoint with a settable target position and a distance measure.
 */
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    public interface IPathNode
    {
        float Distance(Vector3 pos);

        Vector3 TargetPosition { get; set; }
    }
}

using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    // A node to travel to a specified position in world space.
	public class WalkNode : IPathNode
	{
		#region IPathNode members

		/// <summary>
		/// Full 3D distance, unlike the driver's floor-plane measure.
		/// </summary>
		public float Distance(Vector3 pos) { return Vector3.Distance(pos, Position); }

	    public Vector3 TargetPosition
	    {
            get { return Position; }
	        set { Position = value; }
	    }

	    #endregion IPathNode members

        public Vector3 Position;

        public WalkNode(Vector3 pos)
		{
			Position = pos;
		}
	}

    // A node to teleport from one position to another.
    public class TeleportNode : IPathNode
    {
        public Vector3 FromPosition;
        public Vector3 ToPosition;

        public TeleportNode(Vector3 from, Vector3 to)
        {
            FromPosition = from;
            ToPosition = to;
        }

        #region IPathNode members

        /// <summary>
        /// Only the two endpoints count, so the jump itself is never treated as walked ground.
        /// </summary>
        public float Distance(Vector3 pos)
        {
            // The closest point is the closer of the start and end point.
            float distanceToStart = Vector3.Distance(pos, FromPosition);
            float distanceToEnd = Vector3.Distance(pos, ToPosition);
            return Mathf.Min(distanceToStart, distanceToEnd);
        }

	    public Vector3 TargetPosition
	    {
            // Paths aim at the landing point, so snapping and arrival use the teleport's end.
            get { return ToPosition; }
	        set { ToPosition = value; }
	    }

	    #endregion IPathNode members
    }
}

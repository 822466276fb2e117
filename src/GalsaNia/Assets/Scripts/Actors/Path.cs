using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Assets.Scripts.Actors
{
    // The points a character walks through, in walking order.
    public class Path
    {
        private readonly List<IPathNode> _nodes = new List<IPathNode>();

        public List<IPathNode> Nodes
        {
            get { return _nodes; }
        }

        // The walking distance from the first node to the last.
        public float Length
        {
            get
            {
                float length = 0;
                for (int i = 1; i < _nodes.Count; i++)
                {
                    length += Vector3.Distance(_nodes[i - 1].TargetPosition, _nodes[i].TargetPosition);
                }

                return length;
            }
        }

        public void JoinFront(Vector3 position)
        {
            _nodes.Insert(0, new WalkNode(position));
        }

        public void JoinBack(Vector3 position)
        {
            _nodes.Add(new WalkNode(position));
        }
    }
}

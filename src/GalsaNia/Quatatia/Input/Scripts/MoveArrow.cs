using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
    // An arrow next to an entity being moved; Direction is the one-cell step it stands for.
    public class MoveArrow : MonoBehaviour
    {
        public Vector2 Direction;
    }
}

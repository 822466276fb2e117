using UnityEngine;

namespace Alvario.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// The vector projected onto the ground plane: y is set to 0.
        /// </summary>
        public static Vector3 xz(this Vector3 vector)
        {
            return new Vector3(vector.x, 0f, vector.z);
        }
    }
}

/*
 * Holds a game camera, a UI camera and three key codes as inspector-set fields, with no behaviour
 * of its own.
 */
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Helper
{
    public class AlignSceneViewToCamera : MonoBehaviour
    {
        public Camera GameCamera;
        public Camera UICamera;

        public KeyCode GameKey;
        public KeyCode UIKey;
        public KeyCode JobProviderKey;

    }
}

/*
 * Attaches one inspector-editable string identifier to a GameObject.
 */
using UnityEngine;

namespace Galsania.Quatatia.Helper.Assets
{
    public class AssetIdentifier : MonoBehaviour
    {
        public string Identifier;
    }
}

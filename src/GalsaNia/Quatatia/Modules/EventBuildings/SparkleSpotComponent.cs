/*
 * Empty MonoBehaviour; it adds no fields or behaviour to its GameObject.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.EventBuildings
{
    public class SparkleSpotComponent : MonoBehaviour
    {
    }
}

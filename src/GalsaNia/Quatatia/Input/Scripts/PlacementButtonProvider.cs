using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
    // The confirm button of the placement controls; a placement mode enables it only while the
    // entity stands on valid cells.
    public class PlacementButtonProvider : MonoBehaviour
    {
        public bool ConfirmEnabled { get; set; }
    }
}

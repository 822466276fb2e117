using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
    /// <summary>
    /// Marks the part of an attachable prefab that goes onto an attachment point, and names the
    /// point it goes to when the caller names none.
    /// </summary>
    public class AttachmentTarget : MonoBehaviour
    {
        public string TargetId;
    }
}

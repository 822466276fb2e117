using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
    /// <summary>
    /// A named attachment point of a prefab (e.g. a hand). Attached objects are parented to it and
    /// put at its origin; Detach releases them again.
    /// </summary>
    public class AttachmentController : MonoBehaviour
    {
        public string AttachmentId;

        private readonly Dictionary<string, Transform> _attached = new Dictionary<string, Transform>();

        public bool IsGameObjectAttached(string assetId)
        {
            Transform attached;
            return assetId != null && _attached.TryGetValue(assetId, out attached) && attached != null;
        }

        /// <summary>
        /// An object attached before under the same asset id is replaced.
        /// </summary>
        public void Attach(string assetId, Transform attachment)
        {
            _attached[assetId] = attachment;
            attachment.SetParent(transform, false);
            attachment.localPosition = Vector3.zero;
            attachment.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Unparents the object attached under the asset id and returns it; null when there is
        /// none.
        /// </summary>
        public Transform Detach(string assetId)
        {
            Transform attached;
            if (assetId == null || !_attached.TryGetValue(assetId, out attached))
            {
                return null;
            }

            _attached.Remove(assetId);
            if (attached != null)
            {
                attached.SetParent(null, true);
            }
            return attached;
        }
    }
}

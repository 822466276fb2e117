/*
 * Shows a spinner and a saving label while PendingBatchMessage reports pending batches, driven by
 * a message-bus subscription made in Start and released in OnDestroy. With ShowPendingBathces off,
 * the component hides its own GameObject instead and never subscribes.
 */
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Alvario {
    public class BatchPendingDisplay : MonoBehaviour {
        public bool ShowPendingBathces;
        public Image ImgSpinner;
        public Text TxtSaving;
        private GalsaNia.Core.Messages.MessageSubscriptionToken _pendingToken;

        public BatchPendingDisplay() { }

        private void Start() {
            if(ShowPendingBathces) {
                _pendingToken = ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Subscribe<PendingBatchMessage>(OnPendingBatchStatusChanged);
            } else {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy() {
            if(_pendingToken != null) {
                _pendingToken.Dispose();
            }
        }

        private void OnPendingBatchStatusChanged(PendingBatchMessage msg) {
            // Both elements follow the flag together: true shows them and false hides them.
            ImgSpinner.gameObject.SetActive(msg.BatchesPending);
            TxtSaving.gameObject.SetActive(msg.BatchesPending);
        }
    }
}

/*
 * A notification for an invalid game version that shows the error title and content text, and
 * opens a fixed store page through Application.OpenURL when it is closed.
 */
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class InvalidGameVersionNotification : ErrorNotification
    {
        public LayoutGroup ContentGroup;
        protected override void ProcessData(ErrorNotificationData data)
        {
            Title.text = data.Title;
            Content.text = data.Content;
        }
        
        /// <summary>
        /// Close does not dismiss the notification; it only opens the store page, so the error
        /// stays on screen after the user leaves.
        /// </summary>
        public override void Close()
        {
            OpenStore();
        }

        private void OpenStore()
        {
            UnityEngine.Application.OpenURL("market://details?id=com.alvario.stonies");
        }
    }
}

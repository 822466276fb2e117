/*
 * Popup for a finished research: ProcessData copies title and content into the text fields, loads
 * the icon and turns on the effect object. The data class holds those strings plus a priority and
 * a flag for foreign parks.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Research.Notifications {
    public class ResearchFinishedNotification : AbstractNotification<ResearchFinishedNotificationData> {
        public Text Title;
        public Text Content;
        public Image Icon;
        public GameObject Effect;

        protected override void ProcessData(ResearchFinishedNotificationData data) {
            this.Title.text = data.Title;
            this.Content.text = data.Content;
            // The icon name is prefixed with "research/", so "lab" loads "research/lab".
            this.Icon.sprite = IconUtils.GetIcon(string.Format("research/{0}", data.Icon));
            this.Effect.SetActive(true);
        }
    }

    public class ResearchFinishedNotificationData : INotificationData {
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
    }
}

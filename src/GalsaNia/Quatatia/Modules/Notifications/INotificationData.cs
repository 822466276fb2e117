/*
 * Read-only popup content: title, text, priority and whether it shows in a foreign park.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
    public interface INotificationData
    {
        string Title { get; }
        string Content { get; }
        PopupPriority Priority { get; }
        bool ShowInForeignPark { get; }
    }
}

/*
 * Six base kinds of pin, from info and notification to missing-worker notices.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
  public enum PinBaseType
  {
    Info,
    Notification,
    Bubble,
    Speech,
    Text,
    NotificationMissingWorker
  }
}

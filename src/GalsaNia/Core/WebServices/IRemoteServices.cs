/*
 * Creates numbered web messages and queues them together with the call that awaits their answer.
 */
namespace GalsaNia.Core.WebServices
{
    public interface IRemoteServices
    {
        WebMessage CreateMessage();

        void QueueMessage(IWebCall call, WebMessage message);
    }
}

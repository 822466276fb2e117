using GalsaNia.Core.Resources;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Sends queued messages to the endpoint one after the other, in the order they were queued.
    /// </summary>
    public interface IWebMessageQueue : IConfigurable
    {
        void Enqueue(WebMessage message);
    }
}

using Newtonsoft.Json.Linq;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The typed call a queued message answers to.
    /// </summary>
    public interface IWebCall
    {
        void Complete(WebMessage message, JToken result);

        void Fail(WebMessage message, WebError error);
    }
}

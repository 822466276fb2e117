using System;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Reports each message the queue sends and each answer it receives, by message id.
    /// </summary>
    public static class MessageQueue
    {
        public static event Action<int> RequestSent;

        public static event Action<int, string> RequestResponded;

        internal static void OnRequestSent(int id)
        {
            if (RequestSent != null)
            {
                RequestSent(id);
            }
        }

        internal static void OnRequestResponded(int id, string response)
        {
            if (RequestResponded != null)
            {
                RequestResponded(id, response);
            }
        }
    }
}

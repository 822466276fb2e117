using System;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Reports each message the queue sends and each answer it receives, by message id. A failing
    /// listener is logged and does not stop the queue.
    /// </summary>
    public static class MessageQueue
    {
        public static event Action<int> RequestSent;

        public static event Action<int, string> RequestResponded;

        internal static void OnRequestSent(int id)
        {
            try
            {
                if (RequestSent != null)
                {
                    RequestSent(id);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        internal static void OnRequestResponded(int id, string response)
        {
            try
            {
                if (RequestResponded != null)
                {
                    RequestResponded(id, response);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}

/*
 * Routing is by message id. Call stores a pair of callbacks under the new message's id before
 * queuing it. Complete and Fail look the answered message's id up, remove the entry and run one
 * side of the pair; an id with no entry falls back to the events. PrepareMessage is also what the
 * service wrappers use to fill queued messages.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.WebServices
{
    /// <summary>
    /// One method of a service. The answer to a queued message, read as T, goes to OnComplete and
    /// a failure to OnError; the answer to a message sent with Call goes to Call's callbacks only.
    /// </summary>
    public class UpJsonCall<T> : IWebCall
    {
        private readonly BaseService _service;
        private readonly string _method;
        /// <summary>
        /// These are pending Call callbacks keyed by message id. Each entry is removed on the first
        /// answer or failure, so a pair runs at most once.
        /// </summary>
        private readonly Dictionary<int, KeyValuePair<Action<T>, Action<WebError>>> _callbacks =
            new Dictionary<int, KeyValuePair<Action<T>, Action<WebError>>>();

        public UpJsonCall(BaseService service, string method)
        {
            _service = service;
            _method = method;
        }

        public event Action<T> OnComplete;

        public event Action<WebError> OnError;

        public void PrepareMessage(WebMessage message, params object[] args)
        {
            message.Service = _service.ServiceName;
            message.Method = _method;
            // A null args array becomes an empty one, so Params is never null.
            message.Params = args ?? new object[0];
        }

        public void Call(Action<T> onComplete, Action<WebError> onError, params object[] args)
        {
            WebMessage message = _service.RemoteServices.CreateMessage();
            PrepareMessage(message, args);
            // The entry is registered before QueueMessage, so it exists no matter when the answer
            // is handled.
            _callbacks[message.Id] = new KeyValuePair<Action<T>, Action<WebError>>(onComplete, onError);
            _service.RemoteServices.QueueMessage(this, message);
        }

        public void Complete(WebMessage message, JToken result)
        {
            // A missing or JSON null result gives default(T): null for the response classes and
            // false for bool. Any other result is written back to compact JSON and read by the
            // converter.
            T value = result == null || result.Type == JTokenType.Null
                ? default(T)
                : RemoteServices.Converter.DeserializeObject<T>(result.ToString(Formatting.None));

            KeyValuePair<Action<T>, Action<WebError>> callbacks;
            if (_callbacks.TryGetValue(message.Id, out callbacks))
            {
                _callbacks.Remove(message.Id);
                // A null callback in the pair drops the answer, and the events are not tried in
                // that case.
                if (callbacks.Key != null)
                {
                    callbacks.Key(value);
                }
            }
            else if (OnComplete != null)
            {
                OnComplete(value);
            }
        }

        /// <summary>
        /// No result is read on failure; the WebError is passed on as it is.
        /// </summary>
        public void Fail(WebMessage message, WebError error)
        {
            KeyValuePair<Action<T>, Action<WebError>> callbacks;
            if (_callbacks.TryGetValue(message.Id, out callbacks))
            {
                _callbacks.Remove(message.Id);
                if (callbacks.Value != null)
                {
                    callbacks.Value(error);
                }
            }
            else if (OnError != null)
            {
                OnError(error);
            }
        }
    }
}

/*
 * A call first gets a fresh WebMessage from CreateMessage, then QueueMessage serializes it,
 * attaches answer and failure callbacks and enqueues it. The queue later calls back with the
 * answer text or an error string. OnResponded parses the envelope and routes to Complete or to
 * Fail. Fail is the single exit for every failure: it logs, informs the call and publishes the
 * terminate message.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Error;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Turns calls into messages for the queue and hands each answer, {"id":..,"result":..} or
    /// {"id":..,"error":{"code":..,"message":..}}, back to its call. A server error or a message
    /// that failed every attempt also ends the session through a TerminateGameMessage.
    /// </summary>
    public class RemoteServices : IRemoteServices, IConfigurable
    {
        /// <summary>
        /// The converter of the last RemoteServices made; commands read their batch results with
        /// it.
        /// </summary>
        public static IJsonConverter Converter { get; private set; }

        private readonly IWebMessageQueue _queue;
        private readonly IMessageBus _bus;
        /// <summary>
        /// Counts from zero and is incremented before use, so the first message gets id 1, the
        /// second 2.
        /// </summary>
        private int _nextId;

        public RemoteServices(IWebMessageQueue queue, IMessageBus bus, IJsonConverter converter)
        {
            _queue = queue;
            _bus = bus;
            // The static property is overwritten by each construction, so with several instances
            // the last converter wins for all readers.
            Converter = converter;
        }

        public void Configure(IConfig config)
        {
            // Only the queue needs settings; RemoteServices forwards the whole config.
            _queue.Configure(config);
        }

        public WebMessage CreateMessage()
        {
            _nextId++;
            return new WebMessage { Id = _nextId };
        }

        public void QueueMessage(IWebCall call, WebMessage message)
        {
            // The whole message is serialized into Body before the callbacks are attached, so the
            // queue only ever sends this text.
            message.Body = Converter.SerializeObject(message);
            message.Responded = response => OnResponded(call, message, response);
            message.Failed = error => OnFailed(call, message, error);
            // The callbacks close over both call and message, so each answer reaches the call that
            // queued it.
            _queue.Enqueue(message);
        }

        private void OnResponded(IWebCall call, WebMessage message, string response)
        {
            JObject envelope;
            try
            {
                // DateParseHandling.None keeps date-like strings as plain string tokens, so
                // results reach the call unaltered.
                envelope = JsonConvert.DeserializeObject<JObject>(response,
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException e)
            {
                // Only JsonException is caught here; any other exception escapes to the queue's
                // handler catch.
                envelope = null;
                Logger.Log("[RemoteServices]Unreadable answer to " + message.Service + "." + message.Method + ": " + e.Message, LogLevel.Error);
            }

            // Reached both on a parse failure and when the text deserializes to no object at all.
            if (envelope == null)
            {
                Fail(call, message, new WebError { code = 0, message = "unreadable answer" }, TerminateError.CriticalCommunicationFault);
                return;
            }

            JToken error = envelope["error"];
            // An "error" key holding JSON null counts as no error, so
            // {"id":1,"error":null,"result":5} completes with 5.
            if (error != null && error.Type != JTokenType.Null)
            {
                var webError = new WebError
                {
                    code = error["code"] != null ? error["code"].Value<int>() : 0,
                    message = error["message"] != null ? error["message"].ToString() : null
                };
                Fail(call, message, webError, TerminateError.CriticalCommunicationFault);
                return;
            }

            // When "result" is absent, the indexer yields null and that is handed to the call as
            // is.
            call.Complete(message, envelope["result"]);
        }

        private void OnFailed(IWebCall call, WebMessage message, string error)
        {
            // Queue failures, after all attempts are used, end the session as a timeout rather
            // than as a communication fault.
            Fail(call, message, new WebError { code = 0, message = error }, TerminateError.CriticalCommunicationTimeout);
        }

        private void Fail(IWebCall call, WebMessage message, WebError error, TerminateError terminateError)
        {
            // The call learns of the failure before the terminate message is published, so its
            // handlers run while the session is still up.
            Logger.Log("[RemoteServices]" + message.Service + "." + message.Method + " failed: " + error, LogLevel.Error);
            call.Fail(message, error);
            _bus.Publish(new TerminateGameMessage(this, terminateError, error));
        }
    }
}

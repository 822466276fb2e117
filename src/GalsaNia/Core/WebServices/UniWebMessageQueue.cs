/*
 * Serial HTTP sender behind RemoteServices. Enqueue appends and starts the SendAll coroutine only
 * when none is running; _sending guards that. SendAll keeps working until the queue is empty, also
 * taking messages added while it runs. Each message gets up to maxRetries + 1 POST attempts. Its
 * Responded or Failed callback runs only after it has left the queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Posts each queued message to the config's remote/endpoint with UnityWebRequest, one at a
    /// time. A failed attempt (no answer, HTTP error or time-out) is repeated up to maxRetries
    /// times; the first attempt waits timeout seconds, each repeat maxTimeout seconds.
    /// </summary>
    public class UniWebMessageQueue : MonoBehaviour, IWebMessageQueue
    {
        /// <summary>
        /// Seconds waited before each repeat attempt; the first attempt is not delayed.
        /// </summary>
        private const float RetryDelay = 1f;

        private readonly Queue<WebMessage> _messages = new Queue<WebMessage>();
        private string _endpoint;
        /// <summary>
        /// Defaults stay in effect when the config lacks a key or holds no integer there.
        /// </summary>
        private int _maxRetries = 3;
        private int _timeout = 20;
        private int _maxTimeout = 30;
        /// <summary>
        /// True from the first Enqueue until SendAll empties the queue; it keeps a second coroutine
        /// from starting.
        /// </summary>
        private bool _sending;

        public void Configure(IConfig config)
        {
            // The endpoint is taken as is, with no fallback; the numeric keys are read without the
            // "remote/" prefix.
            _endpoint = config.GetValue("remote/endpoint");
            _maxRetries = ReadInt(config, "maxRetries", _maxRetries);
            _timeout = ReadInt(config, "timeout", _timeout);
            _maxTimeout = ReadInt(config, "maxTimeout", _maxTimeout);
        }

        public void Enqueue(WebMessage message)
        {
            // While sending, the message is only appended; the running loop reaches it because it
            // checks Count again after each message.
            _messages.Enqueue(message);
            if (!_sending)
            {
                _sending = true;
                StartCoroutine(SendAll());
            }
        }

        private IEnumerator SendAll()
        {
            while (_messages.Count > 0)
            {
                // Peek keeps the message at the head during all its attempts, so later messages
                // wait behind it.
                WebMessage message = _messages.Peek();
                string response = null;
                string error = null;

                // Inclusive bound: maxRetries 3 gives four attempts; worst case is 20 + 3 × (1 +
                // 30) = 113 seconds with the defaults.
                for (int attempt = 0; attempt <= _maxRetries; attempt++)
                {
                    if (attempt > 0)
                    {
                        Logger.Log("[WebMessageQueue]Retrying message " + message.Id + " (" + error + ")", LogLevel.Warning);
                        yield return new WaitForSeconds(RetryDelay);
                    }

                    var request = new UnityWebRequest(_endpoint, "POST");
                    request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(message.Body));
                    request.downloadHandler = new DownloadHandlerBuffer();
                    request.useHttpContinue = false;
                    // UnityWebRequest.timeout is in seconds: the first attempt uses _timeout, each
                    // repeat uses _maxTimeout.
                    request.timeout = attempt == 0 ? _timeout : _maxTimeout;
                    request.SetRequestHeader("Content-Type", "application/json");

                    MessageQueue.OnRequestSent(message.Id);
                    yield return request.Send();

                    // Network and HTTP errors are both retried; error keeps only the text of the
                    // latest failed attempt.
                    if (request.isNetworkError || request.isHttpError)
                    {
                        error = request.error;
                        request.Dispose();
                        continue;
                    }

                    // Any non-error reply counts as an answer, even an empty body.
                    response = request.downloadHandler.text;
                    request.Dispose();
                    break;
                }

                // The message is removed before its callbacks run, so a handler that enqueues
                // again finds it no longer at the head.
                _messages.Dequeue();

                try
                {
                    // response stays null only when every attempt failed; with a negative
                    // maxRetries no attempt runs and Failed gets null.
                    if (response != null)
                    {
                        MessageQueue.OnRequestResponded(message.Id, response);
                        message.Responded(response);
                    }
                    else
                    {
                        message.Failed(error);
                    }
                }
                catch (System.Exception e)
                {
                    // A failing handler must not stop the messages queued behind it.
                    Debug.LogException(e);
                }
            }
            // The next Enqueue sees false and starts a new coroutine.
            _sending = false;
        }

        private static int ReadInt(IConfig config, string key, int fallback)
        {
            int value;
            string text = config.GetValue(key);
            // Null or non-integer text falls back; InvariantCulture keeps parsing independent of
            // the device locale.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}

// Part of the Unity engine stand-in: UnityWebRequest over real HTTP to this machine's own addresses (System.Net.Http on a background task; results are read on the main thread once isDone); other hosts are not reached.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";

		private static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler
		{
			UseCookies = false,
			AllowAutoRedirect = true,
			AutomaticDecompression = DecompressionMethods.None
		}) { Timeout = Timeout.InfiniteTimeSpan };

		// This machine's host settings (as a hosts file): a host name and the address (host:port) it reaches instead.
		public static readonly Dictionary<string, string> HostAddresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private CancellationTokenSource _cancel;
		private UnityWebRequestAsyncOperation _operation;
		private volatile bool _done;
		private volatile bool _aborted;
		private long _responseCode;
		private string _error;
		private bool _networkError;
		private Dictionary<string, string> _responseHeaders;

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public int timeout { get; set; }
		/// <summary>
		/// useHttpContinue and chunkedTransfer are only stored here; nothing in this stub reads
		/// them, while Unity applies them to the request it sends.
		/// </summary>
		public bool useHttpContinue { get; set; } = true;
		public bool chunkedTransfer { get; set; }

		public bool isDone { get { return _done; } }
		public bool isNetworkError { get { return _done && _networkError; } }
		public bool isHttpError { get { return _done && !_networkError && _responseCode >= 400; } }
		public string error { get { return _done ? _error : null; } }
		public long responseCode { get { return _done ? _responseCode : 0; } }
		/// <summary>
		/// Progress jumps from 0 straight to 1 when the request finishes in this stub, whereas
		/// Unity reports fractional progress while data moves.
		/// </summary>
		public float downloadProgress { get { return _done ? 1f : 0f; } }
		public float uploadProgress { get { return _done ? 1f : 0f; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			var data = formData.data;
			if (data.Length > 0) request.uploadHandler = new UploadHandlerRaw(data) { contentType = formData.headers["Content-Type"] };
			return request;
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (!string.IsNullOrEmpty(postData))
				request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(postData))) { contentType = "application/x-www-form-urlencoded" };
			return request;
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
			_requestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string value;
			return _requestHeaders.TryGetValue(name, out value) ? value : null;
		}

		public string GetResponseHeader(string name)
		{
			string value;
			return _done && _responseHeaders != null && _responseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public Dictionary<string, string> GetResponseHeaders() { return _done ? _responseHeaders : null; }

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
			_operation = new UnityWebRequestAsyncOperation(this);
			_cancel = new CancellationTokenSource();
			if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			HttpRequestMessage message;
			try { message = BuildMessage(); }
			catch (Exception e) { Finish(0, "Malformed URL: " + e.Message, true, null, null); return _operation; }
			// This machine reaches no host but its own: a request elsewhere (the portal, payment, ads) fails as a
			// network error without leaving it.
			if (!message.RequestUri.IsLoopback) { message.Dispose(); Finish(0, "Cannot resolve destination host", true, null, null); return _operation; }
			var token = _cancel.Token;
			Task.Run(() => Run(message, token));
			return _operation;
		}

		private HttpRequestMessage BuildMessage()
		{
			var target = url ?? "";
			if (!target.Contains("://")) target = "http://" + target;
			var uri = new Uri(target);
			string address;
			// Unity has no such table: here a host found in HostAddresses is swapped for its
			// mapped host:port, always over http and keeping path and query, before SendWebRequest
			// makes its loopback check.
			if (HostAddresses.TryGetValue(uri.Host, out address)) uri = new Uri("http://" + address + uri.PathAndQuery);
			var message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? kHttpVerbGET : method), uri);
			var body = uploadHandler != null ? uploadHandler.data : null;
			if (body != null)
			{
				message.Content = new ByteArrayContent(body);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
			}
			foreach (var header in _requestHeaders)
			{
				if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
				if (message.Content == null) continue;
				message.Content.Headers.Remove(header.Key);
				message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return message;
		}

		private async Task Run(HttpRequestMessage message, CancellationToken token)
		{
			try
			{
				using (message)
				using (var response = await _client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false))
				{
					var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
					int code = (int)response.StatusCode;
					string httpError = code >= 400 ? string.Format("HTTP/{0} {1} {2}", response.Version, code, response.ReasonPhrase) : null;
					Finish(code, httpError, false, headers, body);
				}
			}
			catch (OperationCanceledException)
			{
				Finish(0, _aborted ? "Request aborted" : "Request timeout", true, null, null);
			}
			catch (Exception e)
			{
				Finish(0, e is HttpRequestException ? "Cannot connect to destination host" : e.Message, true, null, null);
			}
		}

		private void Finish(long code, string error, bool networkError, Dictionary<string, string> headers, byte[] body)
		{
			if (_done) return;
			_responseCode = code;
			_error = error;
			_networkError = networkError;
			_responseHeaders = headers;
			if (downloadHandler != null)
			{
				downloadHandler.Complete(body ?? new byte[0]);
				downloadHandler.isDone = true;
			}
			if (uploadHandler != null) uploadHandler.progress = 1f;
			_done = true;
		}

		public void Abort()
		{
			if (_done || _cancel == null) return;
			_aborted = true;
			_cancel.Cancel();
		}

		public void Dispose()
		{
			Abort();
			if (downloadHandler != null) downloadHandler.Dispose();
			if (uploadHandler != null) uploadHandler.Dispose();
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }

		public static UnityWebRequest GetTexture(string uri, bool nonReadable)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
		}
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
		}
	}

	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null);
		}
	}
}

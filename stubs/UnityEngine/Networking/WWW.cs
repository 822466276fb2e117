// Part of the Unity engine stand-in: WWW, the old web request (runs on UnityWebRequest; a coroutine waits on it while it is not done).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly UnityWebRequest _request;
		private Texture2D _texture;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			_request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(),
				postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
			if (headers != null)
				foreach (var header in headers) _request.SetRequestHeader(header.Key, header.Value);
			_request.SendWebRequest();
		}

		private static Dictionary<string, string> ToDictionary(Hashtable headers)
		{
			if (headers == null) return null;
			var result = new Dictionary<string, string>();
			foreach (DictionaryEntry entry in headers) result[entry.Key.ToString()] = entry.Value == null ? "" : entry.Value.ToString();
			return result;
		}

		public string url { get; private set; }
		public bool isDone { get { return _request.isDone; } }
		public override bool keepWaiting { get { return !_request.isDone; } }
		/// <summary>
		/// Like the request it wraps, progress reads 0 until done and then 1, not the gradual value
		/// Unity gives.
		/// </summary>
		public float progress { get { return _request.downloadProgress; } }

		public string error
		{
			get
			{
				if (!_request.isDone) return null;
				if (_request.isNetworkError) return _request.error;
				if (_request.responseCode >= 400) return _request.responseCode + " " + (HttpStatusText((int)_request.responseCode));
				return null;
			}
		}

		public byte[] bytes { get { return _request.isDone ? _request.downloadHandler.data ?? new byte[0] : new byte[0]; } }
		public string text { get { return _request.isDone ? _request.downloadHandler.text ?? "" : ""; } }

		public Texture2D texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = new Texture2D(2, 2);
					if (_request.isDone) _texture.LoadImage(bytes);
				}
				return _texture;
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return _request.isDone ? _request.GetResponseHeaders() ?? new Dictionary<string, string>() : new Dictionary<string, string>(); }
		}

		private static string HttpStatusText(int code)
		{
			var name = ((System.Net.HttpStatusCode)code).ToString();
			var sb = new StringBuilder();
			foreach (var c in name)
			{
				if (char.IsUpper(c) && sb.Length > 0) sb.Append(' ');
				sb.Append(c);
			}
			return sb.ToString();
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlDecode(s, e); }

		public void Dispose() { _request.Dispose(); }
	}
}

// Part of the Unity engine stand-in: WWWForm, form fields encoded as a url-encoded (or, with binary data, multipart) request body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<string> _names = new List<string>();
		private readonly List<byte[]> _values = new List<byte[]>();
		private readonly List<string> _fileNames = new List<string>();
		private readonly List<string> _types = new List<string>();
		private readonly string _boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
		private bool _multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			_names.Add(fieldName);
			// A null value becomes an empty field in this stub; in Unity, Encoding.GetBytes
			// receives the null and throws.
			_values.Add(e.GetBytes(value ?? ""));
			_fileNames.Add(null);
			_types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			_multipart = true;
			_names.Add(fieldName);
			// Null contents give an empty part here, where Unity throws; Unity also names PNG data
			// fieldName.png with type image/png.
			_values.Add(contents ?? new byte[0]);
			_fileNames.Add(fileName ?? fieldName + ".dat");
			_types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (!_multipart)
				{
					var sb = new StringBuilder();
					for (int i = 0; i < _names.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(HttpUtility.UrlEncode(_names[i])).Append('=').Append(Encoding.ASCII.GetString(HttpUtility.UrlEncodeToBytes(_values[i])));
					}
					return Encoding.ASCII.GetBytes(sb.ToString());
				}
				using (var stream = new MemoryStream())
				{
					Action<string> write = s => { var bytes = Encoding.UTF8.GetBytes(s); stream.Write(bytes, 0, bytes.Length); };
					for (int i = 0; i < _names.Count; i++)
					{
						write("--" + _boundary + "\r\n");
						write("Content-Disposition: form-data; name=\"" + _names[i] + "\"" + (_fileNames[i] != null ? "; filename=\"" + _fileNames[i] + "\"" : "") + "\r\n");
						write("Content-Type: " + _types[i] + "\r\n\r\n");
						stream.Write(_values[i], 0, _values[i].Length);
						write("\r\n");
					}
					write("--" + _boundary + "--\r\n");
					return stream.ToArray();
				}
			}
		}
	}
}

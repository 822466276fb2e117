// Part of the Unity engine stand-in: the upload and download handlers of UnityWebRequest.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class UploadHandler : IDisposable
	{
		internal byte[] _data;

		public byte[] data { get { return _data; } }
		public string contentType { get; set; }
		public float progress { get; internal set; }

		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { _data = data; }
	}

	public class DownloadHandler : IDisposable
	{
		private volatile byte[] _data;

		public bool isDone { get; internal set; }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }

		protected virtual byte[] GetData() { return _data; }

		protected virtual string GetText()
		{
			var bytes = GetData();
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		internal virtual void Complete(byte[] body) { _data = body; }

		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler.text; }
	}

	// The image is not decoded: Texture2D.LoadImage gives a blank texture of the PNG's size.
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		private Texture2D _texture;

		public DownloadHandlerTexture() { }
		public DownloadHandlerTexture(bool readable) { }

		public Texture2D texture
		{
			get
			{
				if (_texture == null && GetData() != null)
				{
					_texture = new Texture2D(2, 2);
					_texture.LoadImage(GetData());
				}
				return _texture;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
	}

	// The sound is not decoded: a blank clip that lasts a second.
	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		private AudioClip _audioClip;

		public DownloadHandlerAudioClip(string url, AudioType audioType) { }

		public AudioClip audioClip
		{
			get
			{
				if (_audioClip == null && GetData() != null)
					_audioClip = new AudioClip { length = 1f };
				return _audioClip;
			}
		}

		public static AudioClip GetContent(UnityWebRequest www) { return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip; }
	}

	// The bundle is not read: a bundle that gives the assets the host holds.
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		private AssetBundle _assetBundle;

		public DownloadHandlerAssetBundle(string url, uint crc) { }

		public AssetBundle assetBundle
		{
			get
			{
				if (_assetBundle == null && GetData() != null)
					_assetBundle = new AssetBundle();
				return _assetBundle;
			}
		}

		public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
	}
}

// Part of the Unity engine stand-in: Resources, loaded from the Resources folder next to the program; TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".tif", ".tiff", ".exr" };
		private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, GameObject> _placeholders = new Dictionary<string, GameObject>();

		private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = path + "|" + systemTypeInstance.FullName;
			lock (_cache)
			{
				Object asset;
				if (_cache.TryGetValue(key, out asset) && Object.IsAlive(asset)) return asset;
				var file = FindFile(path);
				// A path with no file gives a placeholder in this stub (a blank sprite, or a
				// template GameObject or one of its components), where Unity returns null; other
				// requested types still get null.
				if (file == null) return Placeholder(path, systemTypeInstance);
				asset = FromFile(file, systemTypeInstance);
				if (asset != null) _cache[key] = asset;
				return asset;
			}
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			foreach (var o in LoadAll(path, typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var result = new List<Object>();
			var dir = FindEntry(path, true);
			if (dir == null) return result.ToArray();
			var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (var file in files)
			{
				if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				var asset = FromFile(file, systemTypeInstance);
				if (asset != null) result.Add(asset);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Nothing is unloaded in this stub, which hands back an operation that is already done;
		/// Unity frees assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		internal static void ClearCache() { lock (_cache) { _cache.Clear(); _placeholders.Clear(); } }

		private static Object FromFile(string file, Type type)
		{
			var name = Path.GetFileNameWithoutExtension(file);
			Object asset;
			if (Array.IndexOf(ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
			{
				var imageType = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
				if (!type.IsAssignableFrom(imageType)) return null;
				// Image files are not decoded in this stub: the asset is a blank Sprite or
				// Texture2D named after the file, with no pixels, unlike Unity, which loads the
				// image data.
				asset = Blank(imageType);
			}
			else
			{
				if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
				asset = new TextAsset(File.ReadAllBytes(file));
			}
			if (asset != null) asset.name = name;
			return asset;
		}

		private static Object Blank(Type type)
		{
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return null; }
		}

		// A prefab that is not there: one blank, inactive-in-scene template a path, named after it, which carries
		// each component that it is asked for; a sprite that is not there is a blank sprite of its name.
		private static Object Placeholder(string path, Type type)
		{
			// A sprite that is not there: a blank one of that name (missing art stays blank).
			if (type == typeof(Sprite)) { var sprite = Blank(type); sprite.name = Path.GetFileName(path); return sprite; }
			bool isComponent = typeof(Component).IsAssignableFrom(type);
			if (type != typeof(GameObject) && type != typeof(Object) && !isComponent) return null;
			GameObject go;
			if (!_placeholders.TryGetValue(path, out go) || !Object.IsAlive(go))
				_placeholders[path] = go = new GameObject(Path.GetFileName(path), typeof(RectTransform), true);
			if (!isComponent) return go;
			return type.IsAbstract ? go.GetComponent(type) : go.GetComponent(type) ?? go.AddComponent(type);
		}

		private static string FindFile(string path) { return FindEntry(path, false); }

		private static string FindEntry(string path, bool directory)
		{
			var current = Root;
			if (!Directory.Exists(current)) return null;
			var parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				bool last = i == parts.Length - 1;
				string next = null;
				if (!last || directory)
				{
					foreach (var d in Directory.GetDirectories(current))
						if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				}
				else
				{
					foreach (var f in Directory.GetFiles(current))
					{
						if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
						var fileName = Path.GetFileName(f);
						if (string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase)
							|| string.Equals(fileName, parts[i], StringComparison.OrdinalIgnoreCase)) { next = f; break; }
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}
	}
}

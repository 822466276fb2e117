// Part of the Unity engine stand-in: Shader and Material; a material keeps its properties in dictionaries keyed by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		private Shader(string name) { this.name = name; }

		/// <summary>
		/// Any name gives a new Shader here, never null, unlike Unity, which returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader(name); }

		public static int PropertyToID(string name)
		{
			lock (_ids)
			{
				int id;
				if (!_ids.TryGetValue(name, out id)) { id = _ids.Count + 1; _ids.Add(name, id); }
				return id;
			}
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<int, Color> _colors;
		private readonly Dictionary<int, float> _floats;
		private readonly Dictionary<int, Vector4> _vectors;
		private readonly Dictionary<int, Texture> _textures;
		private readonly Dictionary<int, Vector2> _offsets;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
			_colors = new Dictionary<int, Color>();
			_floats = new Dictionary<int, float>();
			_vectors = new Dictionary<int, Vector4>();
			_textures = new Dictionary<int, Texture>();
			_offsets = new Dictionary<int, Vector2>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_colors = new Dictionary<int, Color>(source._colors);
			_floats = new Dictionary<int, float>(source._floats);
			_vectors = new Dictionary<int, Vector4>(source._vectors);
			_textures = new Dictionary<int, Texture>(source._textures);
			_offsets = new Dictionary<int, Vector2>(source._offsets);
		}

		private static readonly int _mainColor = Shader.PropertyToID("_Color");
		private static readonly int _mainTex = Shader.PropertyToID("_MainTex");

		public Shader shader { get; set; }

		public Color color { get { return GetColor(_mainColor); } set { SetColor(_mainColor, value); } }
		public Texture mainTexture { get { return GetTexture(_mainTex); } set { SetTexture(_mainTex, value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset(_mainTex); } set { SetTextureOffset(_mainTex, value); } }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { _colors[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { Color c; return _colors.TryGetValue(nameID, out c) ? c : new Color(1f, 1f, 1f, 1f); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { _floats[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { float f; return _floats.TryGetValue(nameID, out f) ? f : 0f; }

		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { _vectors[nameID] = value; }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID) { Vector4 v; return _vectors.TryGetValue(nameID, out v) ? v : Vector4.zero; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { _textures[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { Texture t; return _textures.TryGetValue(nameID, out t) ? t : null; }

		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public void SetTextureOffset(int nameID, Vector2 value) { _offsets[nameID] = value; }
		public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
		public Vector2 GetTextureOffset(int nameID) { Vector2 v; return _offsets.TryGetValue(nameID, out v) ? v : Vector2.zero; }

	}
}

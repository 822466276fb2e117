// Part of the Unity engine stand-in: Texture, Texture2D (a real pixel buffer), RenderTexture and their enums.
using System;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RFloat = 18, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }

	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Colors are stored at full float precision whatever the format, unlike Unity, where
		/// RGBA32 keeps 8 bits per channel, so a value read back there can differ.
		/// </summary>
		private Color[] _pixels;

		private Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Allocate(width, height);
		}

		public TextureFormat format { get; private set; }
		public override int width { get { return _width; } set { throw new Exception("Texture2D width can not be set; use Resize."); } }
		public override int height { get { return _height; } set { throw new Exception("Texture2D height can not be set; use Resize."); } }

		private void Allocate(int w, int h)
		{
			_width = w;
			_height = h;
			_pixels = new Color[Math.Max(0, w) * Math.Max(0, h)];
		}

		private int Wrap(int c, int size)
		{
			if (size <= 0) return 0;
			if (wrapMode == TextureWrapMode.Clamp) return c < 0 ? 0 : c >= size ? size - 1 : c;
			if (wrapMode == TextureWrapMode.Repeat) { c %= size; return c < 0 ? c + size : c; }
			// MirrorOnce also lands here and mirrors on every period, unlike Unity, where
			// MirrorOnce mirrors once and then clamps.
			int period = size * 2;
			c %= period;
			if (c < 0) c += period;
			return c < size ? c : period - 1 - c;
		}

		public Color GetPixel(int x, int y)
		{
			if (_pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
			return _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height) return;
			_pixels[y * _width + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * _width - 0.5f, fy = v * _height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.LerpUnclamped(bottom, top, ty);
		}

		public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			var result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(_pixels, (y + j) * _width + x, result, j * blockWidth, blockWidth);
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			// Only an exact width*height length is accepted, so a longer array throws here,
			// although the message says "at least".
			if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, _pixels, _pixels.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least blockWidth*blockHeight");
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, _pixels, (y + j) * _width + x, blockWidth);
		}

		private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + _width + " or " + y + " + " + blockHeight + " > " + _height + ")");
		}

		public void Apply() { }

		public bool Resize(int width, int height) { Allocate(width, height); return true; }

		// The stand-in decodes no images: a PNG takes the size from its header with blank pixels, anything else keeps the current size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				if (w > 0 && h > 0 && (long)w * h <= 1 << 26) Allocate(w, h);
			}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			_width = width;
			_height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		/// <summary>
		/// Allocates nothing and always reports success; with no GPU, the stub keeps only the size
		/// and format.
		/// </summary>
		public bool Create() { return true; }
	}
}

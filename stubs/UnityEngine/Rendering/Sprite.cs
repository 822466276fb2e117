// Part of the Unity engine stand-in: Sprite, a texture region with pivot and pixels-per-unit.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		// A blank sprite stands in for one that is not there.
		private Sprite()
		{
			texture = new Texture2D(2, 2);
			rect = new Rect(0f, 0f, 2f, 2f);
			pivot = new Vector2(1f, 1f);
			pixelsPerUnit = 100f;
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				name = "",
			};
		}
	}
}

// Part of the Unity engine stand-in: Image and RawImage (the sprite or texture and fill settings are kept, nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		private Sprite _sprite;
		private Sprite _overrideSprite;
		private float _fillAmount = 1f;

		public Sprite sprite { get { return _sprite; } set { if (_sprite == value) return; _sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : _sprite; } set { _overrideSprite = value; SetAllDirty(); } }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public bool preserveAspect { get; set; }

		public override Texture mainTexture { get { var s = overrideSprite; return s != null ? s.texture : null; } }

		public override void SetNativeSize()
		{
			var s = overrideSprite;
			var rt = rectTransform;
			if (s == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			// The sprite rect is used in pixels as it stands, unlike Unity, which divides it by
			// the image's pixels per unit.
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		private Texture _texture;
		private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return _texture; } set { if (_texture == value) return; _texture = value; SetAllDirty(); } }
		public Rect uvRect { get { return _uvRect; } set { _uvRect = value; SetVerticesDirty(); } }
		public override Texture mainTexture { get { return _texture; } }
	}
}

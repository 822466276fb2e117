// Part of the Unity engine stand-in: Text, a UI label (the string and its settings are kept, nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string _text = "";
		private int _fontSize = 14;

		public virtual string text
		{
			get { return _text; }
			set
			{
				var v = value ?? "";
				if (v == _text) return;
				_text = v;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int fontSize { get { return _fontSize; } set { _fontSize = value; SetVerticesDirty(); } }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }

		private string[] Lines { get { return _text.Length == 0 ? new string[0] : _text.Split('\n'); } }

		// Rough metrics: a glyph is about 0.5 em wide, a line 1.15 em high.
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in Lines) longest = System.Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}

		public virtual float preferredHeight { get { return Lines.Length * fontSize * 1.15f; } }
	}
}

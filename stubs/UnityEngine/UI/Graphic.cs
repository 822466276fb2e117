// Part of the Unity engine stand-in: Graphic and MaskableGraphic, the drawable UI components (state only, nothing is drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private Color _color = Color.white;
		private Material _material;

		public virtual Color color { get { return _color; } set { _color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get { return _material; } set { _material = value; SetMaterialDirty(); } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// Nothing is drawn, so there is no mesh or material to rebuild.
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetLayoutDirty() { }
		/// <summary>
		/// Queues nothing, unlike Unity, where a dirty graphic is registered for a graphic rebuild,
		/// so PerformUpdate only sees graphics that code registers itself.
		/// </summary>
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class VertexHelper
	{
		private readonly List<UIVertex> _vertices = new List<UIVertex>();
		private readonly List<int> _indices = new List<int>();

		public int currentVertCount { get { return _vertices.Count; } }

		public void Clear() { _vertices.Clear(); _indices.Clear(); }
		public void AddVert(UIVertex v) { _vertices.Add(v); }
		public void AddTriangle(int idx0, int idx1, int idx2) { _indices.Add(idx0); _indices.Add(idx1); _indices.Add(idx2); }

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = currentVertCount;
			for (int i = 0; i < 4; i++) AddVert(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}
	}
}

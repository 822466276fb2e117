// Part of the Unity engine stand-in: RectTransform, the transform of a UI element (anchors, pivot and size).
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 _pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 _sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchorMin { get { return _anchorMin; } set { var p = anchoredPosition; _anchorMin = value; anchoredPosition = p; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { var p = anchoredPosition; _anchorMax = value; anchoredPosition = p; } }
		public Vector2 pivot { get { return _pivot; } set { var p = anchoredPosition; _pivot = value; anchoredPosition = p; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

		public Vector2 anchoredPosition
		{
			get { var r = AnchorReference(); return new Vector2(_localPosition.x - r.x, _localPosition.y - r.y); }
			set { var r = AnchorReference(); _localPosition = new Vector3(r.x + value.x, r.y + value.y, _localPosition.z); }
		}

		public Vector2 offsetMin
		{
			get { var a = anchoredPosition; return new Vector2(a.x - _sizeDelta.x * _pivot.x, a.y - _sizeDelta.y * _pivot.y); }
			set
			{
				var current = offsetMin;
				float dx = value.x - current.x, dy = value.y - current.y;
				var a = anchoredPosition;
				_sizeDelta = new Vector2(_sizeDelta.x - dx, _sizeDelta.y - dy);
				anchoredPosition = new Vector2(a.x + dx * (1f - _pivot.x), a.y + dy * (1f - _pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { var a = anchoredPosition; return new Vector2(a.x + _sizeDelta.x * (1f - _pivot.x), a.y + _sizeDelta.y * (1f - _pivot.y)); }
			set
			{
				var current = offsetMax;
				float dx = value.x - current.x, dy = value.y - current.y;
				var a = anchoredPosition;
				_sizeDelta = new Vector2(_sizeDelta.x + dx, _sizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * _pivot.x, a.y + dy * _pivot.y);
			}
		}

		public Rect rect
		{
			get
			{
				var size = Size();
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var parentSize = ParentSize();
			if (axis == Axis.Horizontal)
				_sizeDelta = new Vector2(size - parentSize.x * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
			else
				_sizeDelta = new Vector2(_sizeDelta.x, size - parentSize.y * (_anchorMax.y - _anchorMin.y));
		}

		/// <summary>
		/// A null or too short array throws here, from this method or GetWorldCorners; Unity logs
		/// an error and returns instead.
		/// </summary>
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		private Vector2 ParentSize()
		{
			var p = _parent as RectTransform;
			return p == null ? new Vector2(0f, 0f) : p.Size();
		}

		private Vector2 Size()
		{
			var parentSize = ParentSize();
			return new Vector2(_sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x), _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y));
		}

		private Vector2 AnchorReference()
		{
			var p = _parent as RectTransform;
			if (p == null) return new Vector2(0f, 0f);
			var r = p.rect;
			float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
			float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}
	}
}

// Part of the Unity engine stand-in: the layout groups, which place their child RectTransforms when the layout is rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController { }

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		private TextAnchor _childAlignment = TextAnchor.UpperLeft;
		private readonly List<RectTransform> _rectChildren = new List<RectTransform>();
		private Vector2 _totalMinSize, _totalPreferredSize, _totalFlexibleSize;

		public TextAnchor childAlignment { get { return _childAlignment; } set { SetProperty(ref _childAlignment, value); } }
		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		protected List<RectTransform> rectChildren { get { return _rectChildren; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
			_rectChildren.Clear();
			// Every active RectTransform child is taken, in hierarchy order; unlike Unity, a child
			// whose ILayoutIgnorer reports ignoreLayout is not left out here.
			foreach (Transform child in transform)
			{
				var rect = child as RectTransform;
				if (rect != null && rect.gameObject.activeInHierarchy) _rectChildren.Add(rect);
			}
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		public virtual float minWidth { get { return GetTotalMinSize(0); } }
		public virtual float preferredWidth { get { return GetTotalPreferredSize(0); } }
		public virtual float flexibleWidth { get { return GetTotalFlexibleSize(0); } }
		public virtual float minHeight { get { return GetTotalMinSize(1); } }
		public virtual float preferredHeight { get { return GetTotalPreferredSize(1); } }
		public virtual float flexibleHeight { get { return GetTotalFlexibleSize(1); } }
		public virtual int layoutPriority { get { return 0; } }

		protected float GetTotalMinSize(int axis) { return _totalMinSize[axis]; }
		protected float GetTotalPreferredSize(int axis) { return _totalPreferredSize[axis]; }
		protected float GetTotalFlexibleSize(int axis) { return _totalFlexibleSize[axis]; }

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			_totalMinSize[axis] = totalMin;
			_totalPreferredSize[axis] = totalPreferred;
			_totalFlexibleSize[axis] = totalFlexible;
		}

		// TextAnchor runs Upper/Middle/Lower by Left/Center/Right, so column = value % 3 and row = value / 3.
		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			var rect = rectTransform;
			float available = rect != null ? rect.rect.size[axis] : 0f;
			// No padding enters the offset here; Unity's layout groups add their RectOffset
			// padding to the required space and start from padding.left or padding.top.
			return (available - requiredSpaceWithoutPadding) * GetAlignmentOnAxis(axis);
		}

		// Pins the child to the left (x) or top (y) edge at pos from it; y grows downwards as in the editor.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null) return;
			var anchorMin = rect.anchorMin; var anchorMax = rect.anchorMax;
			anchorMin[axis] = anchorMax[axis] = axis == 0 ? 0f : 1f;
			rect.anchorMin = anchorMin; rect.anchorMax = anchorMax;
			var sizeDelta = rect.sizeDelta;
			sizeDelta[axis] = size;
			rect.sizeDelta = sizeDelta;
			var position = rect.anchoredPosition;
			position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
			rect.anchoredPosition = position;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			if (rect != null) SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
		}

		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			if (Equals(currentValue, newValue)) return;
			currentValue = newValue;
			SetDirty();
		}

		protected void SetDirty()
		{
			if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		protected override void OnEnable() { base.OnEnable(); SetDirty(); }
		protected override void OnDisable() { LayoutRebuilder.MarkLayoutForRebuild(rectTransform); base.OnDisable(); }
		protected override void OnRectTransformDimensionsChange() { base.OnRectTransformDimensionsChange(); SetDirty(); }
		protected virtual void OnTransformChildrenChanged() { SetDirty(); }
	}

	// Children keep their own size and are lined up along one axis with spacing between them.
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		private float _spacing;

		public float spacing { get { return _spacing; } set { SetProperty(ref _spacing, value); } }

		private static float SizeOf(RectTransform child, int axis) { return child.rect.size[axis]; }

		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			bool alongOtherAxis = isVertical ^ (axis == 1);
			float total = 0f;
			foreach (var child in rectChildren)
			{
				// Each child counts at its current rect size, and the flexible total is always 0.
				// Unity reads the children's min, preferred and flexible layout sizes and applies
				// the childControlWidth/Height and childForceExpand settings, none of which exist
				// here.
				float size = SizeOf(child, axis);
				total = alongOtherAxis ? Math.Max(total, size) : total + size + spacing;
			}
			if (!alongOtherAxis && rectChildren.Count > 0) total -= spacing;
			SetLayoutInputForAxis(total, total, 0f, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			bool alongOtherAxis = isVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				foreach (var child in rectChildren) SetChildAlongAxis(child, axis, GetStartOffset(axis, SizeOf(child, axis)));
				return;
			}
			float available = rectTransform != null ? rectTransform.rect.size[axis] : 0f;
			float preferred = GetTotalPreferredSize(axis);
			float pos = preferred < available ? GetStartOffset(axis, preferred) : 0f;
			foreach (var child in rectChildren)
			{
				SetChildAlongAxis(child, axis, pos);
				pos += SizeOf(child, axis) + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
		public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
		public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
		public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
		public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
		public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
		public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		private Corner _startCorner;
		private Axis _startAxis;
		private Vector2 _cellSize = new Vector2(100f, 100f);
		private Vector2 _spacing;
		private Constraint _constraint;
		private int _constraintCount = 2;

		public Corner startCorner { get { return _startCorner; } set { SetProperty(ref _startCorner, value); } }
		public Axis startAxis { get { return _startAxis; } set { SetProperty(ref _startAxis, value); } }
		public Vector2 cellSize { get { return _cellSize; } set { SetProperty(ref _cellSize, value); } }
		public Vector2 spacing { get { return _spacing; } set { SetProperty(ref _spacing, value); } }
		public Constraint constraint { get { return _constraint; } set { SetProperty(ref _constraint, value); } }
		public int constraintCount { get { return _constraintCount; } set { SetProperty(ref _constraintCount, Math.Max(1, value)); } }

		private float Width { get { return rectTransform != null ? rectTransform.rect.size.x : 0f; } }
		private float Height { get { return rectTransform != null ? rectTransform.rect.size.y : 0f; } }

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			int minColumns, preferredColumns;
			if (_constraint == Constraint.FixedColumnCount) minColumns = preferredColumns = _constraintCount;
			else if (_constraint == Constraint.FixedRowCount) minColumns = preferredColumns = Mathf.CeilToInt(rectChildren.Count / (float)_constraintCount - 0.001f);
			else { minColumns = 1; preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count)); }
			// The column counts match Unity's, but the sizes leave out the padding that Unity's
			// grid adds.
			SetLayoutInputForAxis(minColumns * (_cellSize.x + _spacing.x) - _spacing.x, preferredColumns * (_cellSize.x + _spacing.x) - _spacing.x, -1f, 0);
		}

		public override void CalculateLayoutInputVertical()
		{
			int minRows;
			if (_constraint == Constraint.FixedColumnCount) minRows = Mathf.CeilToInt(rectChildren.Count / (float)_constraintCount - 0.001f);
			else if (_constraint == Constraint.FixedRowCount) minRows = _constraintCount;
			else
			{
				int cellCountX = Math.Max(1, Mathf.FloorToInt((Width + _spacing.x + 0.001f) / (_cellSize.x + _spacing.x)));
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)cellCountX);
			}
			float minSpace = minRows * (_cellSize.y + _spacing.y) - _spacing.y;
			SetLayoutInputForAxis(minSpace, minSpace, -1f, 1);
		}

		public override void SetLayoutHorizontal() { SetCellsAlongAxis(0); }
		public override void SetLayoutVertical() { SetCellsAlongAxis(1); }

		private void SetCellsAlongAxis(int axis)
		{
			if (axis == 0)
			{
				foreach (var child in rectChildren)
				{
					SetChildAlongAxis(child, 0, 0f, _cellSize.x);
					SetChildAlongAxis(child, 1, 0f, _cellSize.y);
				}
				return;
			}

			int count = rectChildren.Count;
			int cellCountX, cellCountY;
			if (_constraint == Constraint.FixedColumnCount)
			{
				cellCountX = _constraintCount;
				cellCountY = count > cellCountX ? count / cellCountX + (count % cellCountX > 0 ? 1 : 0) : 1;
			}
			else if (_constraint == Constraint.FixedRowCount)
			{
				cellCountY = _constraintCount;
				cellCountX = count > cellCountY ? count / cellCountY + (count % cellCountY > 0 ? 1 : 0) : 1;
			}
			else
			{
				cellCountX = _cellSize.x + _spacing.x <= 0 ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((Width + _spacing.x + 0.001f) / (_cellSize.x + _spacing.x)));
				cellCountY = _cellSize.y + _spacing.y <= 0 ? int.MaxValue : Math.Max(1, Mathf.FloorToInt((Height + _spacing.y + 0.001f) / (_cellSize.y + _spacing.y)));
			}

			int cornerX = (int)_startCorner % 2;
			int cornerY = (int)_startCorner / 2;
			int cellsPerMainAxis, actualCellCountX, actualCellCountY;
			if (_startAxis == Axis.Horizontal)
			{
				cellsPerMainAxis = cellCountX;
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Math.Max(1, count));
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			}
			else
			{
				cellsPerMainAxis = cellCountY;
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Math.Max(1, count));
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			}

			var required = new Vector2(
				actualCellCountX * _cellSize.x + (actualCellCountX - 1) * _spacing.x,
				actualCellCountY * _cellSize.y + (actualCellCountY - 1) * _spacing.y);
			var start = new Vector2(GetStartOffset(0, required.x), GetStartOffset(1, required.y));

			for (int i = 0; i < count; i++)
			{
				int x = _startAxis == Axis.Horizontal ? i % cellsPerMainAxis : i / cellsPerMainAxis;
				int y = _startAxis == Axis.Horizontal ? i / cellsPerMainAxis : i % cellsPerMainAxis;
				if (cornerX == 1) x = actualCellCountX - 1 - x;
				if (cornerY == 1) y = actualCellCountY - 1 - y;
				SetChildAlongAxis(rectChildren[i], 0, start.x + (_cellSize.x + _spacing.x) * x, _cellSize.x);
				SetChildAlongAxis(rectChildren[i], 1, start.y + (_cellSize.y + _spacing.y) * y, _cellSize.y);
			}
		}
	}

	public static class LayoutRebuilder
	{
		// Layout runs only on ForceRebuildLayoutImmediate here; a deferred rebuild request is dropped.
		public static void MarkLayoutForRebuild(RectTransform rect) { }

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null) return;
			Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
			Control(layoutRoot, c => c.SetLayoutHorizontal());
			Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
			Control(layoutRoot, c => c.SetLayoutVertical());
		}

		private static IEnumerable<T> Active<T>(Transform t) where T : class
		{
			foreach (var component in t.GetComponents<Component>())
			{
				var behaviour = component as Behaviour;
				if (component is T && (behaviour == null || behaviour.isActiveAndEnabled)) yield return component as T;
			}
		}

		private static void Calculate(Transform t, Action<ILayoutElement> action)
		{
			if (!t.gameObject.activeInHierarchy) return;
			// Recursion goes on below every active object; Unity's rebuilder stops at an object
			// that has neither an ILayoutElement nor an ILayoutGroup.
			foreach (Transform child in t) Calculate(child, action);
			foreach (var element in Active<ILayoutElement>(t)) action(element);
		}

		private static void Control(Transform t, Action<ILayoutController> action)
		{
			if (!t.gameObject.activeInHierarchy) return;
			// Controllers run in component order, and children are always visited. Unity calls
			// ILayoutSelfController components before the other controllers and only visits the
			// children of an object that has a controller.
			foreach (var controller in Active<ILayoutController>(t)) action(controller);
			foreach (Transform child in t) Control(child, action);
		}
	}
}

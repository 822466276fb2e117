// Part of the Unity engine stand-in: ScrollRect and Scrollbar (content position, drag, inertia and normalized positions; nothing is drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		private float _value;
		private float _size = 0.2f;

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

		public int numberOfSteps { get; set; }

		// With two or more steps the value snaps to the nearest step.
		public float value
		{
			get { return numberOfSteps > 1 ? Mathf.Round(_value * (numberOfSteps - 1)) / (numberOfSteps - 1) : _value; }
			set
			{
				var before = this.value;
				_value = Mathf.Clamp01(value);
				if (this.value != before) onValueChanged.Invoke(this.value);
			}
		}

		public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		private Scrollbar _horizontalScrollbar, _verticalScrollbar;
		private Vector2 _velocity;
		private bool _dragging;
		private Vector2 _pointerStart, _contentStart, _prevPosition;
		private Vector2 _prevNormalized = new Vector2(float.NaN, float.NaN);

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float elasticity { get; set; } = 0.1f;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1f;
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

		public Scrollbar horizontalScrollbar
		{
			get { return _horizontalScrollbar; }
			set
			{
				if (_horizontalScrollbar != null) _horizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				_horizontalScrollbar = value;
				if (_horizontalScrollbar != null && IsActive()) _horizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return _verticalScrollbar; }
			set
			{
				if (_verticalScrollbar != null) _verticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				_verticalScrollbar = value;
				if (_verticalScrollbar != null && IsActive()) _verticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		protected RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

		private void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
		private void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

		// Content extent along an axis in the view's local space (content is a child of the view); content smaller than the view is widened to it around its pivot.
		private void Extent(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
		{
			var view = viewRect;
			var viewRectangle = view != null ? view.rect : new Rect();
			viewMin = viewRectangle.min[axis];
			viewSize = viewRectangle.size[axis];
			// Content bounds come only from its localPosition and rect, so its scale and rotation
			// are not counted; Unity takes them from the content's world corners in the view's
			// space.
			var r = content.rect;
			contentMin = content.localPosition[axis] + r.min[axis];
			contentSize = r.size[axis];
			if (contentSize < viewSize)
			{
				contentMin -= (viewSize - contentSize) * content.pivot[axis];
				contentSize = viewSize;
			}
		}

		private float GetNormalizedPosition(int axis)
		{
			if (content == null) return 0f;
			float cMin, cSize, vMin, vSize;
			Extent(axis, out cMin, out cSize, out vMin, out vSize);
			if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
			return (vMin - cMin) / (cSize - vSize);
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (content == null) return;
			float cMin, cSize, vMin, vSize;
			Extent(axis, out cMin, out cSize, out vMin, out vSize);
			float delta = vMin - value * (cSize - vSize) - cMin;
			if (Mathf.Abs(delta) <= 0.01f) return;
			var position = content.anchoredPosition;
			position[axis] += delta;
			content.anchoredPosition = position;
			_velocity[axis] = 0f;
		}

		private float Offset(int axis, float delta)
		{
			bool enabledAxis = axis == 0 ? horizontal : vertical;
			if (!enabledAxis) return 0f;
			float cMin, cSize, vMin, vSize;
			Extent(axis, out cMin, out cSize, out vMin, out vSize);
			float min = cMin + delta, max = cMin + cSize + delta;
			if (min > vMin) return vMin - min;
			if (max < vMin + vSize) return vMin + vSize - max;
			return 0f;
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!horizontal) position.x = content.anchoredPosition.x;
			if (!vertical) position.y = content.anchoredPosition.y;
			content.anchoredPosition = position;
		}

		public virtual void StopMovement() { _velocity = Vector2.zero; }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) _velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			_pointerStart = eventData.position;
			_contentStart = content.anchoredPosition;
			_dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			// The pointer's screen movement is added to the anchored position unchanged; Unity
			// first converts the pointer into the view's local space, so canvas scaling gives a
			// different drag distance there. Elastic content here also follows the pointer past
			// its edges with none of the rubber-band slowing that Unity applies during a drag.
			var position = _contentStart + (eventData.position - _pointerStart);
			var current = content.anchoredPosition;
			if (movementType == MovementType.Clamped)
			{
				position.x += Offset(0, position.x - current.x);
				position.y += Offset(1, position.y - current.y);
			}
			SetContentAnchoredPosition(position);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) _dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || content == null) return;
			var delta = data.scrollDelta;
			delta.y *= -1;
			if (vertical && !horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
			if (horizontal && !vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
			if (!horizontal) delta.x = 0;
			if (!vertical) delta.y = 0;
			var position = content.anchoredPosition + delta * scrollSensitivity;
			if (movementType == MovementType.Clamped)
			{
				var current = content.anchoredPosition;
				position.x += Offset(0, position.x - current.x);
				position.y += Offset(1, position.y - current.y);
			}
			SetContentAnchoredPosition(position);
		}

		protected virtual void LateUpdate()
		{
			if (content == null) return;
			float dt = Time.unscaledDeltaTime;
			var offset = new Vector2(Offset(0, 0f), Offset(1, 0f));
			if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero))
			{
				var position = content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					if (movementType == MovementType.Elastic && offset[axis] != 0f)
					{
						// Unity eases the overshoot back with Mathf.SmoothDamp over elasticity
						// seconds. Here a fraction dt/elasticity of the remaining offset is
						// applied each frame, so with dt 0.02 and elasticity 0.1 a fifth of it is
						// closed per frame, and velocity is zeroed.
						float step = elasticity > 0f ? Mathf.Clamp01(dt / elasticity) : 1f;
						position[axis] += offset[axis] * step;
						_velocity[axis] = 0f;
					}
					else if (inertia)
					{
						_velocity[axis] *= Mathf.Pow(decelerationRate, dt);
						if (Mathf.Abs(_velocity[axis]) < 1f) _velocity[axis] = 0f;
						position[axis] += _velocity[axis] * dt;
					}
					else _velocity[axis] = 0f;
				}
				if (movementType == MovementType.Clamped)
				{
					var current = content.anchoredPosition;
					position.x += Offset(0, position.x - current.x);
					position.y += Offset(1, position.y - current.y);
				}
				SetContentAnchoredPosition(position);
			}
			if (_dragging && inertia && dt > 0f)
			{
				var newVelocity = (content.anchoredPosition - _prevPosition) / dt;
				_velocity = Vector2.Lerp(_velocity, newVelocity, dt * 10f);
			}
			_prevPosition = content.anchoredPosition;
			var normalized = normalizedPosition;
			if (normalized != _prevNormalized)
			{
				_prevNormalized = normalized;
				UpdateScrollbars();
				onValueChanged.Invoke(normalized);
			}
		}

		private void UpdateScrollbars()
		{
			float cMin, cSize, vMin, vSize;
			if (_horizontalScrollbar != null)
			{
				Extent(0, out cMin, out cSize, out vMin, out vSize);
				// Unity also shrinks the handle by the elastic overshoot; here the size is just
				// the view size over the content size.
				_horizontalScrollbar.size = content.rect.width > 0f ? Mathf.Clamp01(vSize / content.rect.width) : 1f;
				_horizontalScrollbar.value = horizontalNormalizedPosition;
			}
			if (_verticalScrollbar != null)
			{
				Extent(1, out cMin, out cSize, out vMin, out vSize);
				_verticalScrollbar.size = content.rect.height > 0f ? Mathf.Clamp01(vSize / content.rect.height) : 1f;
				_verticalScrollbar.value = verticalNormalizedPosition;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_horizontalScrollbar != null) _horizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			if (_verticalScrollbar != null) _verticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}

		protected override void OnDisable()
		{
			if (_horizontalScrollbar != null) _horizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			if (_verticalScrollbar != null) _verticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			_dragging = false;
			_velocity = Vector2.zero;
			base.OnDisable();
		}
	}
}

// Part of the Unity engine stand-in: Selectable, the base of the interactive UI controls, and ColorBlock.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		private bool _interactable = true;
		private ColorBlock _colors = ColorBlock.defaultColorBlock;
		private bool _pointerInside, _pointerDown, _hasSelection;

		public bool interactable
		{
			get { return _interactable; }
			set
			{
				if (_interactable == value) return;
				_interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		public ColorBlock colors { get { return _colors; } set { _colors = value; OnSetProperty(); } }
		public Transition transition { get; set; } = Transition.ColorTint;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (_pointerDown) return SelectionState.Pressed;
				if (_hasSelection) return SelectionState.Selected;
				if (_pointerInside) return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		// Interactable unless switched off here or by an enabled CanvasGroup on this object or above.
		public virtual bool IsInteractable()
		{
			if (!_interactable) return false;
			// The walk always goes up to the root; Unity stops at the first CanvasGroup that has
			// ignoreParentGroups set.
			for (var t = transform; t != null; t = t.parent)
				foreach (var group in t.GetComponents<CanvasGroup>())
					if (group.enabled && !group.interactable) return false;
			return true;
		}

		protected override void Awake()
		{
			base.Awake();
			if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Unity first sets the selected flag when the EventSystem already has this object
			// selected; here it stays false until OnSelect.
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}

		protected virtual void InstantClearState()
		{
			_pointerInside = _pointerDown = _hasSelection = false;
			DoStateTransition(SelectionState.Normal, true);
		}

		private void OnSetProperty() { DoStateTransition(currentSelectionState, false); }
		private void Evaluate() { if (IsActive()) DoStateTransition(currentSelectionState, false); }

		// The tint, sprite swap or animation of a state is drawing only; nothing to do here.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// Unity also skips the selection when the control's navigation mode is None; there is
			// no navigation here, so a press always selects an interactable control.
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			_pointerDown = true;
			Evaluate();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			_pointerDown = false;
			Evaluate();
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { _pointerInside = true; Evaluate(); }
		public virtual void OnPointerExit(PointerEventData eventData) { _pointerInside = false; Evaluate(); }
		// Makes this the EventSystem's selected object, as a click on it would.
		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData) { _hasSelection = true; Evaluate(); }
		public virtual void OnDeselect(BaseEventData eventData) { _hasSelection = false; Evaluate(); }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
					selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}
}

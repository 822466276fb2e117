// Part of the Unity engine stand-in: InputField, a text entry (no keyboard here; text is set by code and the events are raised).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		private string _text = "";
		private int _characterLimit;
		private Text _textComponent;
		private Graphic _placeholder;

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public ContentType contentType { get; set; }
		public InputType inputType { get; set; }
		public bool isFocused { get; private set; }

		public string text
		{
			get { return _text; }
			set
			{
				// Only null characters and the limit are applied here, unlike Unity, which also
				// filters characters by content type.
				var v = (value ?? "").Replace("\0", "");
				if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
				if (v == _text) return;
				_text = v;
				UpdateLabel();
				onValueChanged.Invoke(_text);
			}
		}

		public int characterLimit
		{
			get { return _characterLimit; }
			set { _characterLimit = Math.Max(0, value); if (_characterLimit > 0 && _text.Length > _characterLimit) text = _text; }
		}

		public Text textComponent { get { return _textComponent; } set { _textComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get { return _placeholder; } set { _placeholder = value; UpdateLabel(); } }

		private void UpdateLabel()
		{
			bool hidden = contentType == ContentType.Password || inputType == InputType.Password;
			if (_textComponent != null) _textComponent.text = hidden ? new string('*', _text.Length) : _text;
			if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// Focus is set at once here, unlike Unity, which activates the field on its next
			// update.
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(_text);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (isFocused) DeactivateInputField();
			else ActivateInputField();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}

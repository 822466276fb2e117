// Part of the Unity engine stand-in: Dropdown, a list of options with a selected index (no popup list is shown).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
			public string text { get; set; }
			public Sprite image { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		private List<OptionData> _options = new List<OptionData>();
		private int _value;

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public Text captionText { get; set; }
		public List<OptionData> options { get { return _options; } set { _options = value ?? new List<OptionData>(); RefreshShownValue(); } }

		public int value
		{
			get { return _value; }
			set
			{
				// With no options, a nonzero value drops to 0 and is reported here; Unity in play
				// mode returns at once then, keeping the value.
				var v = _options.Count == 0 ? 0 : Mathf.Clamp(value, 0, _options.Count - 1);
				if (v == _value) return;
				_value = v;
				RefreshShownValue();
				onValueChanged.Invoke(_value);
			}
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = _options.Count > 0 ? _options[Mathf.Clamp(_value, 0, _options.Count - 1)].text : "";
		}

		public void AddOptions(List<OptionData> options) { _options.AddRange(options); RefreshShownValue(); }

		public void AddOptions(List<string> options)
		{
			foreach (var o in options) _options.Add(new OptionData(o));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			_options.Clear();
			_value = 0;
			RefreshShownValue();
		}
	}
}

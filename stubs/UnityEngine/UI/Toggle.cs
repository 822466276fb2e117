// Part of the Unity engine stand-in: Toggle and ToggleGroup (on/off state with onValueChanged, groups keep one toggle on).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		private bool _isOn;
		private ToggleGroup _group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn { get { return _isOn; } set { Set(value, true); } }

		public ToggleGroup group { get { return _group; } set { SetToggleGroup(value, true); } }

		internal void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (_group != null) _group.UnregisterToggle(this);
			if (setMemberValue) _group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && _isOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (_isOn == value) return;
			_isOn = value;
			if (_group != null && _group.isActiveAndEnabled && IsActive())
			{
				if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
				{
					_isOn = true;
					_group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(_isOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(_group, false);
		}

		protected override void OnDisable()
		{
			if (_group != null) _group.UnregisterToggle(this);
			base.OnDisable();
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			// Unity throws an ArgumentException when the toggle is null or not registered in this
			// group; this stub does not check.
			foreach (var other in _toggles.ToArray())
			{
				if (other == toggle) continue;
				if (sendCallback) other.isOn = false;
				else other.SetIsOnWithoutNotify(false);
			}
		}

		public bool AnyTogglesOn() { return _toggles.Any(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return _toggles.Where(t => t.isOn); }

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool oldAllowSwitchOff = allowSwitchOff;
			allowSwitchOff = true;
			foreach (var toggle in _toggles.ToArray())
			{
				if (sendCallback) toggle.isOn = false;
				else toggle.SetIsOnWithoutNotify(false);
			}
			allowSwitchOff = oldAllowSwitchOff;
		}

		protected override void Start()
		{
			base.Start();
			// Unity also switches off every toggle but the first one that is on when more than one
			// is on; here only the case with none on is handled.
			if (!AnyTogglesOn() && !allowSwitchOff && _toggles.Count > 0) _toggles[0].isOn = true;
		}
	}
}

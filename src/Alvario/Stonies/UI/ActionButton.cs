/*
 * Abstract base for the buttons in the action-button list. Each button supplies a priority, a
 * destroy event and a click action, and buttons sort by priority.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

namespace Alvario.Stonies.UI
{
	public abstract class ActionButton : MonoBehaviour, IComparable<ActionButton>
	{
		protected IMessageBus Bus;

		protected enum ButtonState
		{
			Running,
			Failed,
			Success
		}

		protected abstract int Priority { get; }
		public abstract event Action<ActionButton> OnDestroy;

		public virtual int CompareTo(ActionButton other)
		{
			// Compares the other button's priority against this one, so sorting puts the higher
			// priority first: priorities 5 and 0 sort as 5, then 0.
			return other.Priority.CompareTo(Priority);
		}

		protected virtual void ChangeState(ActionButton.ButtonState state) { }
		public abstract void Click();
	}
}

/*
 * A toggle that also tints an extra graphic: the graphic turns DisabledColor while the toggle is
 * disabled and goes back to its recorded colour in every other state. Clicks also play the
 * PlayUISound on the same object, if there is one.
 */
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
	public class ToggleWithGraphic : Toggle
	{
		public Graphic ToggleGraphic;
		public Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		private Color _graphicColor;
		
		protected override void DoStateTransition(SelectionState state, bool instant)
		{
			base.DoStateTransition(state, instant);
			if (ToggleGraphic != null)
			{
				// Records the graphic's own colour the first time this runs, so later non-disabled
				// states can restore it after a disabled tint.
				if (_graphicColor == default(Color))
				{
					_graphicColor = ToggleGraphic.color;
				}
				switch (state)
				{
					case SelectionState.Disabled:
						ToggleGraphic.color = DisabledColor;
						break;
					default:
						ToggleGraphic.color = _graphicColor;
						break;

				}
			}
		}

		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);
			// The sound is optional, so toggles without PlayUISound stay silent.
			var sound = GetComponent<PlayUISound>();
			if (sound != null)
			{
				sound.PlaySound();
			}
		}
	}
}

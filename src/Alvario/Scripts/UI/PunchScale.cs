/*
 * Loops an iTween punch-scale on this GameObject, starting on enable when PlayOnStart is set and
 * stopping on disable. The tween is named per instance so it can be stopped by name.
 */
using UnityEngine;

namespace Alvario.Scripts.UI
{
	public class PunchScale : MonoBehaviour
	{
		public Vector3 Amount;
		public float Duration;
		public float Delay;
		public bool PlayOnStart;

		private string _effectName;

		public void StartEffect()
		{
			// Stops the earlier loop first so a restart does not stack a second one.
			if(!string.IsNullOrEmpty(_effectName))
			{
				iTween.StopByName(_effectName);
			}

			_effectName = "punchscale_"+gameObject.GetInstanceID();

			iTween.PunchScale(this.gameObject, iTween.Hash("name", _effectName, "amount", Amount, "looptype", "loop", "time", Duration, "delay", Delay));
		}

		public void StopEffect()
		{
			iTween.StopByName(_effectName);
		}

		void OnEnable()
		{
			if (PlayOnStart)
			{
				StartEffect();
			}
		}

		void OnDisable()
		{
			StopEffect();
		}
	}
}

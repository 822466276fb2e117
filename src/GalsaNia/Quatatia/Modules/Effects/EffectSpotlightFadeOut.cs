namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Effect spotlight fade out.
	/// Fades out the spot light of a particle system.
	/// </summary>
	public class EffectSpotlightFadeOut : MonoBehaviour
	{

		/// <summary>
		/// The fade out delay.
		/// Set value in Editor window.
		/// </summary>
		public float fadeOutDelay = 0;

		private Light spotLight;
		private float duration;
		private float t;
		// Use this for initialization
		void Start()
		{
			spotLight = gameObject.GetComponentInChildren<Light>();
			// Uses the particle system's duration; if there is no light or the duration is 0,
			// nothing fades.
			duration = gameObject.GetComponent<ParticleSystem>().duration;
			t = 0f;
		}

		// Update is called once per frame
		void Update()
		{
			if (spotLight != null && duration > 0f)
			{
				var value = spotLight.intensity;
				t += Time.deltaTime;
				// The fade starts fadeOutDelay seconds before the end. Lerp starts from the
				// current intensity each frame, so the light drops faster than linear.
				if (t >= duration - fadeOutDelay)
					spotLight.intensity = Mathf.Lerp(value, 0, t / duration);
			}
		}
	}
}

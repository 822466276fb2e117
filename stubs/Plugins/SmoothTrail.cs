// Stands in for PigeonCoopToolkit.Effects.Trails.SmoothTrail, the trail renderer of the Pigeon Coop Toolkit plug-in.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	/// <summary>Draws nothing; only whether the trail emits is kept.</summary>
	public class SmoothTrail : MonoBehaviour
	{
		public bool Emit = true;
	}
}

namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Path goal set effect.
	/// </summary>
	class PathGoalSetEffect : AbstractPrefabVisualEffect
	{
		private Vector3 _position;
		private string _effectName;

		/// <summary>
		/// Initializes a new instance of the <see cref="PathGoalSetEffect"/> class.
		/// </summary>
		/// <param name="ScreenWorldPosition">Screen world position.</param>
		/// <param name="EffectName">Effect name.</param>
		public PathGoalSetEffect(Vector3 ScreenWorldPosition, string EffectName)
		{
			_position = ScreenWorldPosition;
			_effectName = EffectName;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			var gameObject = Instantiate<GameObject>(_effectName);
			// The marker is always placed at height 0.2, whatever Y was passed in.
			_position.y = 0.2f;
			// Nothing here destroys the marker or calls OnDone.
			gameObject.transform.position = _position;
		}
	}
}

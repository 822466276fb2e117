namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;

	/// <summary>
	/// Particle visual effect.
	/// Abstracts particle burtsts from prefabs. Update this class to add more effects.
	/// </summary>
	class ParticleVisualEffect : AbstractPrefabVisualEffect
	{
		/// <summary>
		/// Only Y is used for the default offset; the highlight cases flatten Y to 0 and use the
		/// size as scale.
		/// </summary>
		private Vector3 _SelectedObjectSize;
		private Vector3 _ScreenWorldPosition;
		private GameObject _particleEffect;
		private Transform _parent;
		private string _effectName = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ParticleVisualEffect"/> class.
		/// </summary>
		/// <param name="ScreenWorldPosition">Screen world position.</param>
		/// <param name="SelectedObjectSize">Selected object size.</param>
		/// <param name="parent">Parent to parent effect to (local space)</param>
		public ParticleVisualEffect(Vector3 ScreenWorldPosition, Vector3 SelecetObjectSize, string effectName, Transform parent = null)
		{
			_SelectedObjectSize = SelecetObjectSize;
			_ScreenWorldPosition = ScreenWorldPosition;
			_effectName = effectName;
			_parent = parent;
		}

		/// <summary>
		/// Start this instance.
		/// Called by message bus. Spawns the Particle prefabs.
		/// </summary>
		public override void Start()
		{
			// Instantiate may return null; the switch cases and Play below still dereference it
			// without a check.
			_particleEffect = Instantiate<GameObject>(_effectName);
			var objectHeight = new Vector3(0, _SelectedObjectSize.y, 0);
			if (_particleEffect != null)
			{
				// Lifts the effect to the top of the selected object, e.g. height 3 puts it 3
				// units above the position.
				var Position = _ScreenWorldPosition + objectHeight;
				_particleEffect.transform.position = Position;
			}
			switch (_effectName)
			{
				case "ObjectHighlightEffect":
					break;
				case "SelectionHighlightEffect":
					_SelectedObjectSize.y = 0;
					_particleEffect.transform.localScale = _SelectedObjectSize;
					_particleEffect.transform.position = _ScreenWorldPosition;
					break;
				case "AnimalHighlighting":
					if (_particleEffect != null && _parent != null)
					{
						_particleEffect.transform.SetParent(_parent, true);
					}
					_SelectedObjectSize.y = 0;
					_particleEffect.transform.localScale = _SelectedObjectSize;
					// For animals the position is treated as local to the parent, set after
					// reparenting keeps world position.
					_particleEffect.transform.localPosition = _ScreenWorldPosition;
					break;
			}
			if (_particleEffect != null && _parent != null)
			{
				// Runs for every name, so animal highlights are reparented a second time, which is
				// harmless because world space is kept.
				_particleEffect.transform.SetParent(_parent, true);
			}
			var effect = _particleEffect.GetComponentInChildren<ParticleSystem>();
			effect.Play();

			var autoDestroy = _particleEffect.GetComponentInChildren<ParticleSystemAutoDestroy>();
			if (autoDestroy != null)
			{
				// Completion is reported only for prefabs that have an auto-destroy component;
				// otherwise OnDone is never called.
				autoDestroy.onDestroy = OnDone;
			}
		}

		/// <summary>
		/// Remove this effect.
		/// Removes the loaded particles.
		/// </summary>
		public void Remove()
		{
			Object.Destroy(_particleEffect);
		}
	}
}

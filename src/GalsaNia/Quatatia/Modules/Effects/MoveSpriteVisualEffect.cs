namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Effect to move a sprite over the screen. E.g. used to move ressource icons.
	/// </summary>
	public class MoveSpriteVisualEffect : AbstractPrefabVisualEffect
	{
		protected Vector3 _from;

		protected Vector3 _to;

		private Sprite _sprite;

		/// <summary>
		/// A parameterless constructor leaves the prefab name null, so Instantiate needs the other
		/// constructor.
		/// </summary>
		public MoveSpriteVisualEffect() { }

		public MoveSpriteVisualEffect(Sprite sprite, Vector3 from, Vector3 to, string effectPrefab = "DroppedResourceEffect")
		{
			_sprite = sprite;
			_from = from;
			_to = to;
			_effectPrefab = effectPrefab;
		}

		private GameObject go;

		private string _effectPrefab;

		/// <summary>
		/// Instanciate prefab for effect.
		/// </summary>
		/// <returns>A script with MoveTo component</returns>
		protected RandomMoveTo Instantiate()
		{
			// Parent is set by EffectManager before Start, so the icon lands under the overlay.
			go = Instantiate<GameObject>(_effectPrefab);
			go.transform.SetParent(Parent, false);
			go.transform.position = _from;
			go.GetComponentInChildren<Image>().sprite = _sprite;
			// The label is cleared so reused prefabs never show a stale amount; subclasses set the
			// amount afterwards.
			go.GetComponentInChildren<Text>().text = string.Empty;
			return go.GetComponentInChildren<RandomMoveTo>();
		}

		public override void Start()
		{
			var randomMoveTo = Instantiate();
			// There is no drop animation, so the icon tweens straight to the target and shakes.
			randomMoveTo.StartMove(_to, false, OnDone, false);
		}

	}
}

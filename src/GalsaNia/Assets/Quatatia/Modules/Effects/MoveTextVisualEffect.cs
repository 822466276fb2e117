namespace GalsaNia.Assets.Quatatia.Modules.Effects
{
	using GalsaNia.Quatatia.Modules.Effects;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Effect to show a text which moves up on the screen.
	/// </summary>
	class MoveTextVisualEffect : AbstractPrefabVisualEffect
	{
		private string _text;
		private Vector3 _from;
		private Vector3 _to;
		private string _effectName = "TextEffect";
		private GameObject go;

		/// <summary>
		/// The target defaults to the origin but is not used by Start.
		/// </summary>
		public MoveTextVisualEffect(string text, Vector3 from, Vector3 to = new Vector3())
		{
			_text = text;
			_from = from;
			_to = to;
		}

		public override void Start()
		{
			var randomMoveTo = Instantiate();
			// It moves to _from, its own spawn point, so the text stays put and then scales away
			// without a shake.
			randomMoveTo.StartMove(_from, false, OnDone, false, false);
		}

		/// <summary>
		/// Instanciate prefab used for this effect.
		/// </summary>
		/// <returns>A script with MoveTo component</returns>
		protected RandomMoveTo Instantiate()
		{
			go = Instantiate<GameObject>(_effectName);
			go.transform.SetParent(Parent, false);
			go.transform.position = _from;
			go.GetComponentInChildren<Text>().text = _text;
			return go.GetComponentInChildren<RandomMoveTo>();
		}

	}
}

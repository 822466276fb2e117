namespace GalsaNia.Quatatia.Modules.Effects
{
	using GalsaNia.Quatatia.Helper;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Use resource effect.
	/// Loads and instances the resource moving effect prefab, for spending
	/// ressources in game environment.
	/// </summary>
	class UseResourceEffect : MoveSpriteVisualEffect
	{
		private int _amount;

		/// <summary>
		/// Initializes a new instance of the <see cref="UseResourceEffect"/> class.
		/// </summary>
		/// <param name="sprite">Sprite to depict ressource.</param>
		/// <param name="from">From world position.</param>
		/// <param name="amount">Amount.</param>
		public UseResourceEffect(Sprite sprite, Vector3 from, int amount)
			: base(sprite, from, Vector3.zero, "DroppedResourceEffect")
		{
			_amount = amount;
		}

		/// <summary>
		/// Start this instance.
		/// called by message bus. Spawns the ressource effect UI elements.
		/// </summary>
		public override void Start()
		{
			// Five or more shows a single icon labelled with the amount; fewer shows one
			// unlabelled icon per unit, so 3 gives 3 icons and 0 gives none.
			if (_amount >= 5)
			{
				showRessourceEffect(false, true);
			}
			else
			{
				for (int i = 0; i < _amount; i++)
				{
					// Completion is requested only when i == _amount - 1, which is true for the
					// final icon alone. With _amount 1, the single spawn passes OnDone.
					showRessourceEffect(true, i == _amount - 1);
				}
			}
		}

		/// <summary>
		/// Spawns the ressource effect UI
		/// </summary>
		/// <param name="multipleSpawn">Avoid multiple spawn of the text. Used internally.</param>
		/// <param name="last">Whether this spawn reports completion. Used internally.</param>
		public void showRessourceEffect(bool multipleSpawn = false, bool last = true)
		{
			var randomMoveTo = Instantiate();
			// Integer Range excludes the upper bound: X is -2..1 and Y is always 1.
			var randomRange = new Vector3(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(1, 2), 0);
			var position = _from + randomRange;
			if (last)
			{
				randomMoveTo.StartMove(position, true, OnDone, false);
			}
			else
			{
				randomMoveTo.StartMove(position, true, null, false);
			}
			if (!multipleSpawn)
			{
				randomMoveTo.gameObject.GetComponentInChildren<Text>().text = _amount.ToString();
			}
		}

	}
}

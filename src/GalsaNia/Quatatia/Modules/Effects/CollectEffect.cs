namespace GalsaNia.Quatatia.Modules.Effects
{
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Sound;
	using UnityEngine;

	/// <summary>
	/// Collect effect; 
	/// </summary>
	class CollectEffect : MoveSpriteVisualEffect
	{
		private int _amount;

		public CollectEffect(Sprite sprite, Vector3 from, Vector3 to, int amount)
			: base(sprite, from, to, "DroppedResourceEffect")
		{
			_amount = amount;
		}

		public override void Start()
		{
			// A single collect spawn is both the only and the last, so it shows the amount and
			// reports completion.
			showRessourceEffect(false, true);
		}

		/// <summary>
		/// Spawns the ressource effect UI
		/// </summary>
		/// <param name="multipleSpawn">Avoid multiple spawn of the text. Used internally.</param>
		/// <param name="last">Whether this is the last spawn, which reports completion. Used internally.</param>
		public void showRessourceEffect(bool multipleSpawn = false, bool last = true)
		{
			// The sound plays once per spawn, so several spawns from one effect each play it.
			ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("resource_plop");
			var randomMoveTo = Instantiate();
			if (last)
			{
				// Only the last spawn passes OnDone, so completion is reported once even when
				// several icons fly.
				randomMoveTo.StartMove(_to, true, OnDone);
			}
			else
			{
				randomMoveTo.StartMove(_to, true);
			}
			if (!multipleSpawn)
			{
				randomMoveTo.gameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = _amount.ToString();
			}
		}

	}
}

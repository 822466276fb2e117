/*
 * Runs a one-off check once initialization completes. On AllInitializedMessage it logs whether the
 * own instance has a free living place, then pauses the editor with Debug.Break.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Family;
using GalsaNia.Quatatia.Park;
using System.Linq;
using UnityEngine;

public class VariousTests: MonoBehaviour {
	private IMessageBus _bus;
	

	public VariousTests () {
	}

	void Start() {
		_bus = ServiceLocator.Instance.GetService<IMessageBus>();
		_bus.Subscribe<AllInitializedMessage>(EverythingIsInitialized);
	}

	void EverythingIsInitialized (AllInitializedMessage allInitializedMessage) {
		Debug.Log("Starting test: ");

		Debug.Log("Test ended: result = " + HasEnoughLivingPlaces());

		Debug.Break();
	}

	/// <summary>
	/// Uses the same logic as the HasEnoughLivingPlaces extension: false when there are no
	/// living-place buildings, and true when any of them reports IsEmpty.
	/// </summary>
	private bool HasEnoughLivingPlaces() {
		var em = ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager;

		var buildings = em.GetEntitiesOfType(GameEntityTypeStone.BUILDINGS).ToList();
		var livingPlaces = buildings.FindAll(b => b.HasModule<LivingPlaceEntityModule>());

		if(livingPlaces.Count == 0) return false;
		var emptyLivingPlace = livingPlaces.Find(b => {
			var lpm = b.GetModule<LivingPlaceModule>();
			return lpm.IsEmpty();
		});

		return emptyLivingPlace != null;
	}
}

/*
 * Keeps every instance created for each prefab and hands out an inactive one before it
 * instantiates a new one. The name overload first looks the prefab up in the repository. Returning
 * an instance only deactivates and unparents it, so it stays in its list for reuse. Destroying a
 * pool drops its list but leaves the instances themselves alive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Resource
{
	/// <summary>
	/// Reuses inactive instances per prefab; an instance counts as free when it is itself
	/// inactive.
	/// </summary>
	public class GameObjectPool : IGameObjectPool
	{
		private Dictionary<GameObject, List<GameObject>> _pool;
		private PrefabRepository _prefabRepo;

		public GameObjectPool(PrefabRepository prefabRepo)
		{
			_pool = new Dictionary<GameObject, List<GameObject>>();
			_prefabRepo = prefabRepo;
		}

        public GameObject GetPrefabInstance(string prefabName)
        {
            return GetPrefabInstance(_prefabRepo.GetEntry(prefabName));
        }

		public GameObject GetPrefabInstance(GameObject prefab)
		{
			
			GameObject instance = null;
			if (prefab == null)
			{
				return null;
			}
			// Lists are created the first time a prefab is requested.
			if (!_pool.ContainsKey(prefab))
			{
				_pool[prefab] = new List<GameObject>();
			}

			// remove null entries (e.g. destroyed prefabs through level change
			_pool[prefab].RemoveAll(each => each == null);


			foreach (var each in _pool[prefab])
			{
				if (!each.activeSelf)
				{
					instance = each; 
					break;
				}
			}
			if (instance == null)
			{
				if (prefab != null)
				{
					// New instances spawn at the origin, take the prefab's name and are added to
					// the list. Reused instances are reactivated but keep their last transform.
					instance = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
					instance.name = prefab.name;
					_pool[prefab].Add(instance);
				    return instance;
				}
			}
			else
			{
				instance.SetActive(true);
			}
			return instance;
		}

		public void DestroyPrefabPool(string prefabName)
		{
			GameObject prefab = _prefabRepo.GetEntry(prefabName);
			if (prefab != null)
			{
				_pool[prefab] = null;
				_pool.Remove(prefab);
			}
		}

		public void ReturnPrefabInstanceToPool(GameObject prefabInstance)
		{
			prefabInstance.SetActive(false);
			prefabInstance.transform.SetParent(null);
		}
	}

}

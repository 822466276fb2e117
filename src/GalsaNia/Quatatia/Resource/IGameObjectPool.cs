namespace GalsaNia.Quatatia.Resource {
  using UnityEngine;

  public interface IGameObjectPool {
    /// <summary>
    /// Gets a game object from the pool. This is either an inactive instance of the
    /// prefab, or a newly created GameObject if none are available. The claimant
    /// must setActive(true).
    /// </summary>
    GameObject GetPrefabInstance(GameObject prefab);
    
    /// <summary>
    /// An overload that names the prefab by string; DestroyPrefabPool uses the same key.
    /// </summary>
    GameObject GetPrefabInstance(string prefabName);
    
    /// <summary>
    /// Returns the specified gameObject to the pool
    /// </summary>
    void ReturnPrefabInstanceToPool(GameObject prefabInstance);

    /// <summary>
    /// Drops the whole pool kept for one prefab name.
    /// </summary>
    void DestroyPrefabPool(string prefabName);
  }
}

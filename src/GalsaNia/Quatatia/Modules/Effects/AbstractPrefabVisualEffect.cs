/*
 * A base for visual effects built from a prefab. Instantiate loads the named prefab from the
 * Prefabs/Effects resources folder, clones it and names the clone after the prefab. A missing
 * asset, or one that is not of type T, is logged as an error and yields null, so callers must
 * check the result.
 */
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{

    public abstract class AbstractPrefabVisualEffect : AbstractVisualEffect
    {
        protected T Instantiate<T>(string name) where T : UnityEngine.Object
        {

            T prefab = Resources.Load(string.Format("Prefabs/Effects/{0}", name)) as T;
            if (prefab != null)
            {
                T instance = Object.Instantiate(prefab);
                // Renaming drops the clone suffix that Unity adds to instantiated objects.
                instance.name = name;
                return instance;
            }
            GalsaNia.Core.Utils.Logger.Log(string.Format("Could not load effect prefab '{0}'!", name), LogLevel.Error);
            return null;
        }
    }
}

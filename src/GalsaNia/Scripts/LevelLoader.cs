/*
 * Loads scenes additively in coroutines. Each scene's root object is moved under Root and the
 * scene name is recorded, so Clear can unload every loaded scene and empty Root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalsaNia.Scripts
{
    public class LevelLoader : MonoBehaviour, ILevelLoader
    {
        public Transform Root;

        private List<String> _loaded = new List<string>();

        public IEnumerator Load(String level)
        {
            GalsaNia.Core.Utils.Logger.Log(string.Format("[LvlLdr] loading: {0}", level), LogLevel.Verbose);

            AsyncOperation async = SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
            while (!async.isDone)
            {
                yield return async;
            }

            GalsaNia.Core.Utils.Logger.Log(string.Format("[LvlLdr] done: {0}", level), LogLevel.Verbose);

            yield return new WaitForEndOfFrame();

            _loaded.Add(level);
            // The scene must contain an object named exactly like the scene; if Find returns null,
            // SetParent throws.
            var levelRoot = GameObject.Find(level);
            levelRoot.transform.SetParent(Root);
        }

        public void Clear()
        {
            foreach (string s in _loaded)
            {
                SceneManager.UnloadScene(s);
            }

            _loaded.Clear();

            Root.DestroyChildren();
        }
    }
}

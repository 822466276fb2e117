// Part of the Unity engine stand-in: SceneManager; there are no scene files, so a loaded scene is a copy of the scene asset
// of its name that the host holds under Resources' Scenes/ (an empty root where it holds none), named after it.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Debug.Log("SceneManager.LoadScene: " + sceneName);
			Object.Instantiate(Resources.Load<GameObject>("Scenes/" + sceneName)).name = sceneName;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName, mode);
			return new AsyncOperation { isDone = true };
		}

		public static bool UnloadScene(string sceneName) { return true; }
	}
}

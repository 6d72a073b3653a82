/*
 * Loads a scene by name, at once and without a loading screen.
 */
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
	public static class LoadingSceneManager
	{
		public static void LoadScene(string sceneToLoad)
		{
			SceneManager.LoadScene(sceneToLoad);
		}
	}
}

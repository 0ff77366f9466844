// Stand-in for UnityEngine.SceneManagement: there are no scene files; a load destroys the objects that
// DontDestroyOnLoad did not keep and runs the builder that the host registered for the scene's name.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(Engine.SceneName(sceneBuildIndex));

		internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
	}
}

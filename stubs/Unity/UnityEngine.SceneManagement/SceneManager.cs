// Stand-in for UnityEngine.SceneManagement: loading a scene rebuilds it through the host's builder.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded { get { return true; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.SceneName, 0); }

        public static void LoadScene(string sceneName) { Engine.RequestSceneLoad(sceneName); }
        /// <summary>
        /// Index ignored: reloads the active scene, unlike Unity.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestSceneLoad(Engine.SceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
    }
}

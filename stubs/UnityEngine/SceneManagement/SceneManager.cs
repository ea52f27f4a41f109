// Stand-in for UnityEngine.SceneManagement: scenes are not written; loading one destroys every
// object not marked DontDestroyOnLoad and runs the builder the host registered for its name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static string activeSceneName = "";

        public static Scene GetActiveScene() => new Scene(activeSceneName);

        // The switch happens at the end of the current frame.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}

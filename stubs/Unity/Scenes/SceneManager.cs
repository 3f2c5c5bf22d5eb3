// Stand-in for UnityEngine.SceneManagement (Unity engine), written for this project's callers: the
// program runs in one scene; loading a scene loads nothing (the objects stay as they are), it only
// makes that scene the active one and, for LoadSceneAsync, completes on the main loop.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { name = "Main", buildIndex = 0 };

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            active = new Scene { name = sceneName, buildIndex = active.buildIndex };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            var operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }
    }
}

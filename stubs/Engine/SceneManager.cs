// Stand-in of the Unity engine: SceneManager (scenes are builders the host registered).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the frame: destroys the roots not kept by DontDestroyOnLoad and builds the scene.
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.QueueScene(sceneName);
    }
}

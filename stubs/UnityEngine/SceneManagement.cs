// Stand-in for the Unity engine's scene manager, not Unity's code: a load takes effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene, buildIndex = Engine.sceneNames.IndexOf(Engine.activeScene) };
        }
    }
}

// Plain stand-in for Unity's scene manager: loads the scene the host registered under that build index at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Runtime.sceneToLoad = sceneBuildIndex;
    }
}

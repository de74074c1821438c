// Stand-in for the engine's scene loading (headless: only logged).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Debug.Log("LoadScene " + sceneBuildIndex);
	}
}

// Stand-in for the engine's scene management namespace, which the scripts import but do not call.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}

// Stands in for UnityEngine.SceneManagement, which the game only imports (the stand-in has one scene).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

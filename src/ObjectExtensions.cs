public static class ObjectExtensions
{
	// Unity's == makes a destroyed object equal to null.
	public static bool Null(this UnityEngine.Object o)
	{
		return o == null;
	}
}

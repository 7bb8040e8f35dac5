using UnityEngine;

public static class DataPathResolver
{
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	// Shared with other apps (the share intent reads the image from here), so on Android it is the
	// app's external files folder.
	public static string publicPersistentDataPath
	{
		get { return AndroidFileStorageResolver.Instance.GetExternalStorageAppDirectory(AndroidFileStorageResolver.Location.DIRECTORY_UNSPECIFIED); }
	}
}

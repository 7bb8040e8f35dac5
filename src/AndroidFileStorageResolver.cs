using UnityEngine;

public class AndroidFileStorageResolver
{
	public enum Location
	{
		DIRECTORY_UNSPECIFIED
	}

	private static AndroidFileStorageResolver s_instance;

	public static AndroidFileStorageResolver Instance
	{
		get
		{
			if(s_instance == null)
			{
				s_instance = new AndroidFileStorageResolver();
			}
			return s_instance;
		}
	}

	// On Android, Unity's persistentDataPath is the app's external files folder
	// (Android/data/<package>/files), the root that DIRECTORY_UNSPECIFIED names.
	public string GetExternalStorageAppDirectory(Location location)
	{
		return Application.persistentDataPath;
	}

	public string GetInternalStorageDirectory()
	{
		return Application.persistentDataPath;
	}
}

/// <summary>
/// Formats major and minor numbers as a string with a three-digit minor, and parses that back as a
/// float, so 2 and 5 give "2.005" and 2.005.
/// </summary>
public static class VersionUtils
{
	public static string GetVersionString( int versionNumberMajor, int versionNumberMinor )
	{
		return string.Format("{0}.{1:000}", versionNumberMajor, versionNumberMinor ); 
	}

	public static float GetVersionFloatingPointNumber( int versionNumberMajor, int versionNumberMinor )
	{
		float versionNumberFloat = 0;
		// Invariant culture makes the dot parse as a decimal point; a failed parse leaves 0.
		float.TryParse( GetVersionString( versionNumberMajor, versionNumberMinor ), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out versionNumberFloat );

		return versionNumberFloat;
	}
}

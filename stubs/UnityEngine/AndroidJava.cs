// Stands in for UnityEngine.AndroidJavaClass/AndroidJavaObject: the stand-in phone answers the Java calls the game makes.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// The app as the stand-in phone has it installed; the host sets them from the build it plays.
		public static string packageName { get; set; }
		public static string versionName { get; set; }

		readonly string m_className;

		internal AndroidJavaObject(string className)
		{
			m_className = className.Replace('/', '.');
		}

		public T Call<T>(string methodName, params object[] args) => (T)Answer(methodName, args);

		public T Get<T>(string fieldName) => (T)Answer(fieldName, null);

		public void Dispose() { }

		// Static and instance members are answered alike: no class the game names has both of one name.
		protected object Answer(string member, object[] args)
		{
			switch (m_className + "." + member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
				case "com.unity3d.player.UnityPlayerActivity.getPackageName":
					return packageName;
				case "com.unity3d.player.UnityPlayerActivity.getPackageManager":
					return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.content.pm.PackageManager.getPackageInfo":
					return new AndroidJavaObject("android.content.pm.PackageInfo");
				case "android.content.pm.PackageInfo.versionName":
					return versionName;
				case "com.unity3d.player.UnityPlayerActivity.getContentResolver":
					return new AndroidJavaObject("android.content.ContentResolver");
				case "android.provider.Settings$Secure.ANDROID_ID":
					return "android_id";
				case "android.provider.Settings$Secure.getString":
					return (string)args[1] == "android_id" ? KeptId("android_id", () => Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant()) : null;
				case "com.google.android.gms.ads.identifier.AdvertisingIdClient.getAdvertisingIdInfo":
					return new AndroidJavaObject("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info");
				case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.getId":
					return KeptId("advertising_id", () => Guid.NewGuid().ToString());
				case "java.util.Locale.getDefault":
					return new AndroidJavaObject("java.util.Locale");
				case "java.util.Locale.getLanguage":
					return Language();
				case "java.util.Locale.getCountry":
					return Country();
				case "java.util.Locale.toString":
					return Country() == "" ? Language() : Language() + "_" + Country();
			}
			throw new InvalidOperationException("java.lang.NoSuchMethodError: " + member + " in " + m_className);
		}

		// The phone's locale is the machine's culture; with none set, the language is "en" and the country empty.
		static string Language() => CultureInfo.CurrentCulture.Name == "" ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

		static string Country() => CultureInfo.CurrentCulture.IsNeutralCulture || CultureInfo.CurrentCulture.Name == "" ? "" : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;

		// An id the phone makes once and keeps in the data folder.
		static string KeptId(string fileName, Func<string> make)
		{
			string path = Path.Combine(Application.persistentDataPath, fileName);
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, make());
			}
			return File.ReadAllText(path);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T CallStatic<T>(string methodName, params object[] args) => (T)Answer(methodName, args);

		public T GetStatic<T>(string fieldName) => (T)Answer(fieldName, null);
	}
}

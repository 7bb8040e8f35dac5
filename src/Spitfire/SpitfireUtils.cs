/*
 * Reads device facts from Android through Unity's JNI wrappers and caches each one in a static
 * field, so the Java calls normally run once per process. The locale, version and device id are
 * cached by value. The advertising id uses a separate flag, so a failed or null lookup is not
 * retried. GetActivity supplies the current Unity activity to the calls that need it.
 */
using UnityEngine;
using System;

namespace Spitfire {
	public class SpitfireUtils
	{
		static String locale = null;
		static AndroidJavaObject GetActivity() {
			using(var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				return actClass.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		public static String GetPhoneLocale(){
			// Built as language_country from java.util.Locale's default; for example "de" and "AT"
			// give "de_AT".
			if(String.IsNullOrEmpty(locale)){
				locale = "en_US";
				using(var localeClass = new AndroidJavaClass("java.util.Locale")) {
					using(var defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault")) {
						string language = defaultLocale.Call<string>("getLanguage");
						string country = defaultLocale.Call<string>("getCountry");
						locale = language+"_"+country;
					}
				}
			}
			return locale;
		}
		
		static string advertisingID;
		
		static bool advertisingIDSet;
		
		/** Returns the (advertising) id of this device. Or null if it can't be figured out. */ 
		public static string GetAdvertisingIdentifier() {
			if(!advertisingIDSet) {
				try {
					using (AndroidJavaObject activity = GetActivity())
					using (var advertisingClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
					using (var advertisingInfo = advertisingClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity)) {
						advertisingID = advertisingInfo.Call<string>("getId").ToString();
					}
				} catch (Exception e) {
					Debug.LogException(e);
				}
				// Set even after an exception, so the lookup runs only once and later calls return
				// null.
				advertisingIDSet = true;
			}
			return advertisingID;
		}
		
		static String version = null;
		
		public static string GetVersion() {
			if(String.IsNullOrEmpty(version)){
				version = ZalviZo.Singleton<VersionNumber>.Instance.GetVersionString();
				using (AndroidJavaObject activity = GetActivity())
				using (var packageManager = activity.Call<AndroidJavaObject>("getPackageManager")) {
					using (var info = packageManager.Call<AndroidJavaObject>("getPackageInfo", activity.Call<string>("getPackageName"),0)) {
						version = info.Get<string>("versionName");
					}
				}
			}
			return version;
		}
		
		static string deviceId = null;
		
				public static string GetDeviceId() {
			if (deviceId == null) {
				// Set before the Java calls, so if they throw, later calls return the empty string
				// instead of trying again.
				deviceId = String.Empty;
				using (AndroidJavaObject activity = GetActivity())
				using (var contentResolver = activity.Call < AndroidJavaObject > ("getContentResolver"))
				using (var secureClass = new AndroidJavaClass("android.provider.Settings$Secure")) {
					deviceId = secureClass.CallStatic<string> ("getString", contentResolver, secureClass.GetStatic<string> ("ANDROID_ID"));
				}
			}
			return deviceId;
		}
	}
}

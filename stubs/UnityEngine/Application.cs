// Stands in for Unity's Application, Debug, Time, Screen, SystemInfo and Shader on a stand-in Android phone.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
		Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	// platform, persistentDataPath and systemLanguage are set by the host; OpenURL and Quit are told
	// through EngineLoop.Notice.
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceivedThreaded;
		/// <summary>
		/// In this stub platform has a setter and starts as Android, while Unity's
		/// Application.platform is read-only and reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor => platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor;
		public static string persistentDataPath { get; set; } = "";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Here targetFrameRate is only stored and frames keep the fixed Time.Step, while Unity
		/// uses it to pace the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => EngineLoop.Tell("OpenURL " + url);
		public static void Quit()
		{
			PlayerPrefs.Save();
			EngineLoop.Tell("Quit");
		}

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? condition : type == LogType.Exception ? $"[{type}] {condition}\n{stackTrace}" : $"[{type}] {condition}");
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message, Object context = null) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
		public static void LogWarning(object message, Object context = null) => Application.Log(message?.ToString() ?? "Null", Environment.StackTrace, LogType.Warning);
		public static void LogError(object message, Object context = null) => Application.Log(message?.ToString() ?? "Null", Environment.StackTrace, LogType.Error);
		public static void LogException(Exception exception) => Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
	}

	public static class Time
	{
		/// <summary>
		/// deltaTime is this fixed 1/30 second on every frame here, while Unity's deltaTime is the
		/// measured time of the last frame.
		/// </summary>
		public const float Step = 1f / 30f;
		public static float deltaTime => Step;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static Resolution[] resolutions => new[] { currentResolution };

		/// <summary>
		/// The new size shows in Screen.width and height at once here, while Unity applies a
		/// resolution change only when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel => "StandIn Phone";
		public static string graphicsDeviceName => "StandIn GPU";
		public static string operatingSystem => "Android OS 6.0.1 / API-23";
	}

	public static class Shader
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
	}
}

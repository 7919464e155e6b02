// Stand-in for the Unity engine: Time (advanced by Host), Input (the back key the host presses),
// Debug (prints), Application (platform and language set by the host; OpenURL and Quit print),
// Screen, SystemInfo, QualitySettings and their enums.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Time
	{
		static double s_time, s_unscaled;
		public static float time { get { return (float)s_time; } }
		public static float unscaledTime { get { return (float)s_unscaled; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return Host.FrameCount; } }

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			s_time += deltaTime;
			s_unscaled += step;
		}
		internal static void Reset() { s_time = s_unscaled = 0; deltaTime = unscaledDeltaTime = 0f; timeScale = 1f; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		internal static bool s_back;
		/// <summary>
		/// Only Escape can read true, and only during the Frame after the host called PressBack;
		/// Unity reads every key from the real keyboard.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Escape && s_back; }
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Fixed here, unlike Unity, which returns the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Console.WriteLine("Application.Quit"); Host.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}
}

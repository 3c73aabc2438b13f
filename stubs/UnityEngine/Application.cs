// Stand-in for Unity's Application, Debug, SystemInfo and iOS.Device (engine): platform from GAME_PLATFORM, logs to the console, device values from the device folder (GAME_DEVICE_DIR).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>The device folder: GAME_DEVICE_DIR, default "device" under the current directory; made on first use.</summary>
	internal static class DeviceFolder
	{
		static string s_path;

		internal static string Path
		{
			get
			{
				if (s_path == null)
				{
					var dir = Environment.GetEnvironmentVariable("GAME_DEVICE_DIR");
					if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "device");
					dir = System.IO.Path.GetFullPath(dir);
					Directory.CreateDirectory(dir);
					s_path = dir;
				}
				return s_path;
			}
		}

		internal static void Reset() { s_path = null; }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static RuntimePlatform? s_platform;

		/// <summary>From GAME_PLATFORM (a RuntimePlatform name), default Android.</summary>
		public static RuntimePlatform platform
		{
			get
			{
				if (s_platform == null)
				{
					var p = Environment.GetEnvironmentVariable("GAME_PLATFORM");
					s_platform = !string.IsNullOrEmpty(p) && Enum.TryParse(p, true, out RuntimePlatform r) ? r : RuntimePlatform.Android;
				}
				return s_platform.Value;
			}
		}

		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		/// <summary>
		/// Always false here, even when GAME_PLATFORM names an editor platform; Unity reports true
		/// in the editor.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isFocused { get; internal set; } = true;
		public static string version => "1.0.0";
		public static string productName => "Game";
		public static string companyName => "Studio";
		public static string identifier => "com.example.game";
		[Obsolete("Use Application.identifier")]
		public static string bundleIdentifier => identifier;
		public static string unityVersion => "2019.4.0f1";
		/// <summary>
		/// Only stored: frames run when the host calls RunFrame, so this caps nothing, unlike
		/// Unity.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Fixed to English; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string persistentDataPath => DeviceFolder.Path;
		/// <summary>
		/// Same folder as persistentDataPath, so cache files land beside saved data; Unity keeps
		/// separate folders.
		/// </summary>
		public static string temporaryCachePath => DeviceFolder.Path;

		/// <summary>Set by Quit; the host reads it and stops.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

		public static void Quit()
		{
			Console.WriteLine("[Application] Quit");
			// Only sets a flag here; Unity stops the player.
			QuitRequested = true;
		}

		[ThreadStatic] static bool s_inLogCallback;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var h = logMessageReceived;
			if (h == null || s_inLogCallback) return;
			s_inLogCallback = true;
			try { h(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("[Exception] in logMessageReceived: " + e); }
			finally { s_inLogCallback = false; }
		}

		internal static void Reset()
		{
			QuitRequested = false;
			isFocused = true;
			s_platform = null;
			targetFrameRate = -1;
		}
	}

	/// <summary>Log goes to standard output, warnings and errors to standard error, each with its kind in brackets; every message also goes to Application.logMessageReceived.</summary>
	public static class Debug
	{
		/// <summary>
		/// Always true; Unity reports false in release players.
		/// </summary>
		public static bool isDebugBuild => true;

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message is Exception ex ? ex.GetType().Name + ": " + ex.Message : message.ToString();
			string trace = message is Exception e2 ? e2.StackTrace ?? string.Empty : string.Empty;
			string where = (object)context != null && context ? " (" + context.name + ")" : string.Empty;
			switch (type)
			{
				case LogType.Log: Console.WriteLine("[Log] " + text + where); break;
				case LogType.Warning: Console.Error.WriteLine("[Warning] " + text + where); break;
				case LogType.Exception: Console.Error.WriteLine("[Exception] " + message + where); break;
				default: Console.Error.WriteLine("[" + type + "] " + text + where); break;
			}
			Application.RaiseLog(text, trace, type);
		}

		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, context);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception, null);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		/// <summary>Pauses the editor in Unity; nothing here.</summary>
		public static void Break() { }
	}

	public static class SystemInfo
	{
		static string s_deviceId;

		/// <summary>A GUID kept in the device folder's file "device-id" (made on first use).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_deviceId == null)
				{
					var file = Path.Combine(DeviceFolder.Path, "device-id");
					string id = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
					if (string.IsNullOrEmpty(id))
					{
						id = Guid.NewGuid().ToString("N");
						File.WriteAllText(file, id);
					}
					s_deviceId = id;
				}
				return s_deviceId;
			}
		}

		public static string deviceModel => "Stand-in Phone";
		public static string deviceName => "stand-in";
		public static string operatingSystem => Application.platform == RuntimePlatform.IPhonePlayer ? "iOS 12.0" : "Android OS 8.0.0 / API-26";
		public static int systemMemorySize => 4096;

		internal static void Reset() { s_deviceId = null; }
	}
}

namespace UnityEngine.iOS
{
	/// <summary>The iOS device: its system version, the one SystemInfo.operatingSystem names.</summary>
	public static class Device
	{
		public static string systemVersion => "12.0";
	}
}

// Stand-in for the Unity engine: its static services. Time (fixed-step game time), Input (fed by
// Host.Click/Swipe/Touch), Screen, Debug (lines go to Host.Logs), PlayerPrefs (in memory, Save
// writes JSON to Host.PrefsFile, read back at Host.Reset), Resources (files in the output's
// Resources/ folder), Application, QualitySettings, Handheld, Network, SystemInfo,
// NotificationServices (iOS), and the attributes and enums the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		private static float _timeScale = 1f;
		private static double _time, _unscaledTime;
		/// <summary>Game time: the sum of every frame's deltaTime.</summary>
		public static float time { get { return (float)_time; } }
		public static float unscaledTime { get { return (float)_unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
		public static float deltaTime { get { return Host.FrameTime * _timeScale; } }
		public static float unscaledDeltaTime { get { return Host.FrameTime; } }
		internal static void Advance() { frameCount++; _time += (double)Host.FrameTime * _timeScale; _unscaledTime += Host.FrameTime; }
		internal static void Reset() { _time = 0; _unscaledTime = 0; frameCount = 0; _timeScale = 1f; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static bool down, up, held;
		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		/// <summary>
		/// Any button other than 0 is never pressed in this stub, while Unity also reports the
		/// right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }

		internal static void SetMouse(Vector3 pos, bool isDown, bool isUp)
		{
			mousePosition = pos; down = isDown; up = isUp; held = isDown;
		}
		internal static void EndFrame() { down = false; up = false; }
		internal static void Reset() { SetMouse(Vector3.zero, false, false); touches = new Touch[0]; }
	}

	public static class Screen
	{
		/// <summary>
		/// These start at 1080 by 1920 and change only through the internal setters, while Unity
		/// reports the real screen's size.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}

	public static class Debug
	{
		private static void Write(string line)
		{
			Host.Logs.Add(line);
			if (Host.EchoLogs) Console.WriteLine(line);
		}
		public static void Log(object message) { Write(Str(message)); }
		public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: " + Str(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: " + string.Format(format, args)); }
		public static void LogError(object message) { Write("Error: " + Str(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: " + string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		private static string Str(object o) { return o == null ? "Null" : o.ToString(); }
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>Writes every key as JSON to Host.PrefsFile (when set).</summary>
		public static void Save()
		{
			if (string.IsNullOrEmpty(Host.PrefsFile)) return;
			File.WriteAllText(Host.PrefsFile, Newtonsoft.Json.JsonConvert.SerializeObject(values, Newtonsoft.Json.Formatting.Indented));
		}
		/// <summary>Reads back what Save wrote to Host.PrefsFile (when set and there), as a relaunch finds it.</summary>
		internal static void Load()
		{
			if (string.IsNullOrEmpty(Host.PrefsFile) || !File.Exists(Host.PrefsFile)) return;
			foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Host.PrefsFile)).Properties())
				values[p.Name] = p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (int)p.Value
					: p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
		public override string ToString() { return text; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		/// <summary>Seconds, from the WAV header when the file is one.</summary>
		public float length { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Resources/&lt;path&gt;.&lt;any extension&gt; beside the program; null when there is no such file.</summary>
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Without a type, this stub loads only as a TextAsset, while Unity loads whatever asset is
		/// at that path.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
		public static Object Load(string path, Type type)
		{
			var full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault(f => !f.EndsWith(".meta"));
			if (file == null) return null;
			var name = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(TextAsset) || type == typeof(Object))
				return new TextAsset { name = name, text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
			if (type == typeof(AudioClip))
				return new AudioClip { name = path, length = WavLength(File.ReadAllBytes(file)) };
			if (type == typeof(Sprite))
				return new Sprite { name = name };
			return null;
		}

		private static float WavLength(byte[] data)
		{
			if (data.Length < 44 || data[0] != 'R' || data[1] != 'I' || data[2] != 'F' || data[3] != 'F') return 0f;
			int byteRate = BitConverter.ToInt32(data, 28);
			return byteRate > 0 ? (data.Length - 44) / (float)byteRate : 0f;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static NetworkReachability internetReachability { get { return Host.Reachability; } }
		/// <summary>
		/// Always Android in this stub, while Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Recorded in Host.OpenedUrls.</summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	/// <summary>The device's spinner: nothing is shown.</summary>
	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public struct NetworkPlayer
	{
		/// <summary>
		/// Always the loopback address in this stub, while Unity reports this device's own address.
		/// </summary>
		public string ipAddress { get { return "127.0.0.1"; } }
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public static class SystemInfo
	{
		/// <summary>Host.DeviceUniqueIdentifier.</summary>
		public static string deviceUniqueIdentifier { get { return Host.DeviceUniqueIdentifier; } }
	}

	[Flags]
	public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	/// <summary>iOS notifications: registering records the types asked for.</summary>
	public static class NotificationServices
	{
		public static NotificationType enabledNotificationTypes { get; internal set; }
		public static void RegisterForNotifications(NotificationType notificationTypes) { enabledNotificationTypes = notificationTypes; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}
}

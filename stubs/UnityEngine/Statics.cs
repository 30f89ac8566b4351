// Stand-in for the Unity engine's static services: time, logging, prefs, resources, screen, scenes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		/// <summary>
		/// Unity's maximumDeltaTime is a settable property with this value as its default; here it
		/// is a constant, so advance always clamps at a third of a second.
		/// </summary>
		public const float maximumDeltaTime = 1f / 3f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		internal static void advance(float dt) {
			deltaTime = Mathf.Min(dt, maximumDeltaTime);
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Debug
	{
		static readonly object sync = new object();
		// Set by the player or a test to see each line (level, text); the console gets them too.
		public static Action<LogType, string> Listener;
		public static bool Quiet;
		static void write(LogType type, object message) {
			string text = message + string.Empty;
			lock (sync) {
				if (!Quiet) { Console.WriteLine((type == LogType.Log ? string.Empty : type + ": ") + text); }
				if (Listener != null) { Listener(type, text); }
			}
		}
		public static void Log(object message) { write(LogType.Log, message); }
		public static void LogWarning(object message) { write(LogType.Warning, message); }
		public static void LogError(object message) { write(LogType.Error, message); }
		public static void LogException(Exception exception) { write(LogType.Exception, exception); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	// Kept in a file (one key=type:value a line), so choices last between runs.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string path = "player.prefs";
		public static string FilePath {
			get { return path; }
			set { path = value; values = null; }
		}
		static Dictionary<string, string> load() {
			if (values != null) { return values; }
			values = new Dictionary<string, string>();
			if (path != null && File.Exists(path)) {
				foreach (var line in File.ReadAllLines(path)) {
					int eq = line.IndexOf('=');
					if (eq > 0) { values[line.Substring(0, eq)] = Uri.UnescapeDataString(line.Substring(eq + 1)); }
				}
			}
			return values;
		}
		static void set(string key, string value) { load()[key] = value; Save(); }
		public static void Save() {
			if (path == null) { return; }
			var lines = new List<string>();
			foreach (var kv in load()) { lines.Add(kv.Key + "=" + Uri.EscapeDataString(kv.Value)); }
			File.WriteAllLines(path, lines);
		}
		public static bool HasKey(string key) { return load().ContainsKey(key); }
		public static void SetString(string key, string value) { set(key, value); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { string v; return load().TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { set(key, value.ToString()); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int n; return int.TryParse(GetString(key, null), out n) ? n : defaultValue; }
		public static void DeleteAll() { load().Clear(); Save(); }
	}

	public sealed class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	// The game's Resources folder, copied beside the program; textures are blank placeholders.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object {
			// Any path gives a texture here, even one with no asset behind it, where Unity's
			// Resources.Load gives null.
			if (typeof(T) == typeof(Texture2D)) { return (T)(Object)new Texture2D { name = path }; }
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (var file in new string[] { path + ".json", path + ".txt", path + ".bytes" }) {
				var full = Path.Combine(dir, file);
				if (File.Exists(full)) { return (T)(Object)new TextAsset(File.ReadAllText(full)) { name = path }; }
			}
			return null;
		}
	}

	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's Screen.width and height are read-only and report the real display; here they are
		/// plain fields with fixed defaults that any code may overwrite.
		/// </summary>
		public static int width = 720, height = 1280;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool fullScreen = true;
	}

	public static class Application
	{
		public static event Action Quitting;
		public static int loadedLevel { get { return Engine.activeScene; } }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
		/// <summary>
		/// Unity's Quit ends the player; this stub only logs the call and raises Quitting, so the
		/// program goes on running unless a listener stops it.
		/// </summary>
		public static void Quit() {
			Debug.Log("Application.Quit");
			if (Quitting != null) { Quitting(); }
		}
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get { return Engine.SceneName(buildIndex); } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			return Engine.pendingLoad = new AsyncOperation { sceneIndex = Engine.SceneIndex(sceneName) };
		}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			var parts = new List<string>();
			if (eventData != null) { foreach (var kv in eventData) { parts.Add(kv.Key + "=" + kv.Value); } }
			Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", parts) + "}");
		}
	}
}

namespace UnityEngine.Advertisements
{
	// Unity's video ads: a blank placeholder ad that is always ready and shows for a moment.
	public static class Advertisement
	{
		static float shownAt = -1f;
		public static bool isShowing { get { return shownAt >= 0 && Time.time < shownAt + 1f; } }
		public static bool IsReady() { return !isShowing; }
		public static void Show() {
			Debug.Log("Advertisement: showing a placeholder video ad");
			shownAt = Time.time;
		}
	}
}

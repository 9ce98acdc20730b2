// Stand-in for UnityEngine (platform services): Application, Screen, SystemInfo, Input, Handheld, PlayerPrefs,
// Resources and scenes; the phone build (Android), preferences in a JSON file, text resources from a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Platform and device queries answer with fixed values for an Android handheld, and
	/// preferences and the device id are kept as files under EngineHost.DataPath.
	/// </summary>
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.DataPath); return EngineHost.DataPath; } }
		public static NetworkReachability internetReachability
		{
			get { return EngineHost.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
		public static string version = "1.0";
		public static string bundleIdentifier = "com.example.cardtable";
		public static string identifier { get { return bundleIdentifier; } }
		public static int targetFrameRate = -1;
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }

		public static void LoadLevel(string name) { EngineHost.LoadScene(name, false); }
		public static void LoadLevel(int index) { LoadLevel(SceneName(index)); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.LoadScene(name, true); }
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(SceneName(index)); }
		public static string loadedLevelName { get { return EngineHost.activeScene; } }
		public static bool CanStreamedLevelBeLoaded(string name) { return EngineHost.scenes.ContainsKey(name); }
		public static bool CanStreamedLevelBeLoaded(int index) { return index >= 0 && index < EngineHost.sceneOrder.Count; }
		internal static string SceneName(int index) { return index >= 0 && index < EngineHost.sceneOrder.Count ? EngineHost.sceneOrder[index] : null; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				// A random id is made once and kept in a file, rather than the value Unity derives
				// from the device itself.
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}
		public static string deviceModel { get { return "StandIn Phone"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return EngineHost.KeyDownThisFrame == key; }
		/// <summary>
		/// GetKey here is true only in the frame the key goes down, unlike Unity, where it stays
		/// true for every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return EngineHost.KeyDownThisFrame == key; }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; }
			public Dictionary<string, float> Floats { get; set; }
			public Dictionary<string, string> Strings { get; set; }
		}
		internal static object cache;

		static Store S
		{
			get
			{
				Store s = cache as Store;
				if (s != null) return s;
				string file = Path.Combine(Application.persistentDataPath, "prefs.json");
				try { if (File.Exists(file)) s = JsonSerializer.Deserialize<Store>(File.ReadAllText(file)); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
				if (s == null) s = new Store();
				if (s.Ints == null) s.Ints = new Dictionary<string, int>();
				if (s.Floats == null) s.Floats = new Dictionary<string, float>();
				if (s.Strings == null) s.Strings = new Dictionary<string, string>();
				cache = s;
				return s;
			}
		}

		public static void Save()
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.json"), JsonSerializer.Serialize(S));
		}
		static void Remove(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); }
		/// <summary>
		/// Every change is written to prefs.json at once, whereas Unity writes preferences on Save
		/// or at quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); S.Ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); S.Floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); S.Strings[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return S.Ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return S.Floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return S.Strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { S.Ints.Clear(); S.Floats.Clear(); S.Strings.Clear(); Save(); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.LoadResource(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return EngineHost.LoadResource(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return EngineHost.LoadResource(path, typeof(T)) as T; }
		/// <summary>
		/// Nothing is freed here; the operation comes back already done with progress 1.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.m_done = true; op.progress = 1; return op; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_name;
		public string name { get { return m_name; } }
		public int buildIndex { get { return EngineHost.sceneOrder.IndexOf(m_name); } }
		public bool isLoaded { get { return m_name != null && m_name == EngineHost.activeScene; } }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName, false); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(Application.SceneName(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.LoadScene(sceneName, true); }
		public static Scene GetActiveScene() { Scene s = new Scene(); s.m_name = EngineHost.activeScene; return s; }

		internal static void RaiseLoaded(string name)
		{
			EngineHost.Broadcast("OnLevelWasLoaded", EngineHost.sceneOrder.IndexOf(name));
			Scene s = new Scene(); s.m_name = name;
			if (sceneLoaded != null) EngineHost.Guard(delegate { sceneLoaded(s, LoadSceneMode.Single); });
		}
	}
}

// Stand-in for the Unity engine's services: time, application, saves, input, resources, web requests, GUI, physics bodies, rendering and sound (recorded, not simulated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Every entry goes to EngineHost.Log, and it reaches the console only when
		/// EngineHost.Verbose is set. Unity writes every message to its console and log.
		/// </summary>
		public static void Log(object message) { Write("", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		static void Write(string kind, object message)
		{
			EngineHost.Log.Add(kind + message);
			if (EngineHost.Verbose) {
				Console.WriteLine(kind + message);
			}
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; fixedDeltaTime = 0.02f; timeScale = 1f; }
		/// <summary>
		/// Only this call moves the clock, so realtimeSinceStartup counts time the host has
		/// advanced, not wall-clock time as in Unity.
		/// </summary>
		internal static void Advance(float dt)
		{
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	// Settable members are the host's: the build is the Android one unless a host says otherwise.
	public static class Application
	{
		public static RuntimePlatform platform;
		public static string bundleIdentifier;
		public static bool isWebPlayer;
		public static string srcValue;
		public static string absoluteURL;
		public static SystemLanguage systemLanguage;
		public static int targetFrameRate;
		public static string loadedLevelName { get; internal set; }

		internal static void Reset()
		{
			platform = RuntimePlatform.Android;
			bundleIdentifier = "de.raltenex.labyrinthone";
			isWebPlayer = false;
			srcValue = absoluteURL = string.Empty;
			systemLanguage = SystemLanguage.English;
			loadedLevelName = string.Empty;
		}

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false, null); }
		public static void LoadLevelAdditive(string name) { EngineHost.RequestLoad(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			EngineHost.RequestLoad(name, true, operation);
			return operation;
		}
		/// <summary>
		/// Nothing is opened or run. This URL, and the script in ExternalEval below, are only
		/// recorded on the host.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }
		public static void ExternalEval(string script) { EngineHost.ExternalEvals.Add(script); }
		// Unity writes the saves when the app quits.
		public static void Quit() { EngineHost.Quits++; PlayerPrefs.Save(); }
	}

	public class AndroidJavaClass
	{
		readonly string _className;
		public AndroidJavaClass(string className) { _className = className; }
		/// <summary>
		/// The call is only recorded as class and method name. The arguments are ignored and no
		/// Java code runs, unlike Unity's bridge to Android Java.
		/// </summary>
		public void CallStatic(string methodName, params object[] args) { EngineHost.JavaCalls.Add(_className + "." + methodName); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 by 720 unless a host sets it, where Unity reports the
		/// real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static bool showCursor = true;
		public static bool lockCursor;
		public static int sleepTimeout;
	}

	// Kept as a small JSON file in EngineHost.PrefsFolder; Save writes it.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _prefs = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(EngineHost.PrefsFolder, "playerprefs.json"); } }

		internal static void Reload()
		{
			_prefs = new Dictionary<string, object>();
			if (File.Exists(FilePath)) {
				foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))) {
					_prefs[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
				}
			}
		}

		public static bool HasKey(string key) { return _prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { _prefs.Remove(key); }
		public static int GetInt(string key, int defaultValue = 0) { return _prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { _prefs[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return _prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { _prefs[key] = value; }
		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.PrefsFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_prefs));
		}
	}

	// The host sets what the player does for the next frame.
	public static class Input
	{
		public static Vector3 acceleration;
		public static Vector3 mousePosition;
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> _buttonsDown = new HashSet<int>();

		internal static void Reset() { acceleration = mousePosition = Vector3.zero; EndFrame(); }
		internal static void EndFrame() { _keysDown.Clear(); _buttonsDown.Clear(); }
		public static void PressKey(KeyCode key) { _keysDown.Add(key); }
		public static void PressMouseButton(int button) { _buttonsDown.Add(button); }

		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
		/// <summary>
		/// A name that matches no KeyCode member gives false here, where Unity throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetKeyDown(string name) { return _keysDown.Any(k => string.Equals(k.ToString(), name, StringComparison.OrdinalIgnoreCase)); }
		public static bool GetMouseButtonDown(int button) { return _buttonsDown.Contains(button); }
	}

	public class TextAsset : Object { public string text; }
	public class Texture : Object { }
	public class Texture2D : Texture { public byte[] bytes; }

	// Reads Resources/ beside the game's assembly: <path>.txt is a text asset, <path>.json a prefab; anything else is missing (null).
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
		static readonly JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true };

		internal static void Reset() { _loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (!_loaded.TryGetValue(path, out Object asset)) {
				string folder = Path.Combine(Path.GetDirectoryName(Assembly.Load("Assembly-CSharp").Location), "Resources");
				string file = Path.Combine(folder, path);
				if (File.Exists(file + ".json")) {
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json"))) {
						asset = ReadPrefab(doc.RootElement, null);
					}
				} else if (File.Exists(file + ".txt")) {
					asset = new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
				}
				_loaded[path] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		static GameObject ReadPrefab(JsonElement e, GameObject parent)
		{
			GameObject go = new GameObject(e.GetProperty("name").GetString(), true);
			if (parent != null) {
				go.transform.parent = parent.transform;
			}
			if (e.TryGetProperty("tag", out JsonElement tag)) {
				go.tag = tag.GetString();
			}
			if (e.TryGetProperty("active", out JsonElement active)) {
				go.SetActive(active.GetBoolean());
			}
			if (e.TryGetProperty("components", out JsonElement components)) {
				foreach (JsonElement c in components.EnumerateArray()) {
					string typeName = c.GetProperty("type").GetString();
					Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName) ?? a.GetType("UnityEngine." + typeName)).First(t => t != null);
					Component component = go.AddComponent(type);
					if (c.TryGetProperty("fields", out JsonElement fields)) {
						foreach (JsonProperty f in fields.EnumerateObject()) {
							FieldInfo field = type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
							field.SetValue(component, f.Value.Deserialize(field.FieldType, _json));
						}
					}
				}
			}
			if (e.TryGetProperty("children", out JsonElement children)) {
				foreach (JsonElement child in children.EnumerateArray()) {
					ReadPrefab(child, go);
				}
			}
			return go;
		}
	}

	// A real HTTP GET. There is no web host here: EngineHost.WebProxy (a proxy address on this machine) is where a host can serve the game's files.
	public class WWW
	{
		readonly Task _task;
		public string text { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return _task.IsCompleted; } }
		/// <summary>
		/// The downloaded bytes are wrapped as they are, not decoded as an image the way Unity's
		/// WWW does.
		/// </summary>
		public Texture2D texture { get { return error == null && bytes != null ? new Texture2D { name = "www", bytes = bytes } : null; } }

		public WWW(string url) { _task = Fetch(url); }

		async Task Fetch(string url)
		{
			var handler = new HttpClientHandler { UseProxy = EngineHost.WebProxy != null };
			if (EngineHost.WebProxy != null) {
				handler.Proxy = new WebProxy(EngineHost.WebProxy);
			}
			try {
				using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) }) {
					HttpResponseMessage response = await client.GetAsync(url);
					bytes = await response.Content.ReadAsByteArrayAsync();
					text = System.Text.Encoding.UTF8.GetString(bytes);
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				text = string.Empty;
				error = e.Message;
			}
		}

		internal void Wait() { _task.Wait(); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public static class GUI
	{
		/// <summary>
		/// Nothing is drawn and the rectangle is ignored. The button reports a click only when the
		/// host's ClickedButton equals its text.
		/// </summary>
		public static bool Button(Rect position, string text) { return EngineHost.ClickedButton == text; }
	}

	public static class Physics
	{
		public static Vector3 gravity;
		/// <summary>
		/// The body is empty here, while Unity makes the two colliders stop colliding with each
		/// other.
		/// </summary>
		public static void IgnoreCollision(Collider a, Collider b) { }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		/// <summary>
		/// Only the velocity changes, with mass taken as 1. Unity's default force mode adds force
		/// times fixedDeltaTime divided by mass.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
		public void Sleep() { velocity = Vector3.zero; }
	}

	public class PhysicMaterial : Object { public float dynamicFriction = 0.6f; }
	public class Collider : Behaviour
	{
		PhysicMaterial _material;
		public PhysicMaterial material { get { return _material ?? (_material = new PhysicMaterial()); } set { _material = value; } }
	}
	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }
	public class MeshCollider : Collider { }

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Material : Object { public Color color = Color.white; }
	public class Renderer : Behaviour
	{
		Material _material;
		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class TextMesh : Component { public string text; }

	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	// Plays nothing: what is played is kept in EngineHost.Sounds.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying && !mute) {
				EngineHost.Sounds.Add(new EngineHost.Sound { clip = clip.name, volume = volume, loop = loop });
			}
		}
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (!mute) {
				EngineHost.Sounds.Add(new EngineHost.Sound { clip = oneShot.name, volume = volume * volumeScale });
			}
		}
	}
}

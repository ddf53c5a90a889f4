// Stand-in for the Unity engine's player loop: the host (the start or a test) registers scenes and steps frames; messages, coroutines and scene loads run as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waiting;
		internal float resumeAt;
		internal int frame;
	}

	public static class EngineHost
	{
		public class Sound { public string clip; public float volume; public bool loop; }

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<MonoBehaviour> pendingAwake;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingLevel;
		static bool pendingAdditive;
		static AsyncOperation pendingOperation;
		static Dictionary<FieldInfo, object> gameStatics;
		static int frame;
		static float fixedAccumulator;

		public static readonly List<string> OpenedURLs = new List<string>();
		public static readonly List<string> ExternalEvals = new List<string>();
		public static readonly List<string> JavaCalls = new List<string>();
		public static readonly List<Sound> Sounds = new List<Sound>();
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static int Quits;
		public static bool Verbose;
		public static string ClickedButton;
		public static string PrefsFolder = Path.Combine(AppContext.BaseDirectory, "prefs");
		public static string WebProxy;

		// A fresh world, as a new start of the app: no objects, clean time, the game's statics as first loaded, saves read from prefsFolder.
		public static void Reset(string prefsFolder = null)
		{
			foreach (GameObject go in roots.ToArray()) {
				go.MarkDestroyed();
			}
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingAwake = null;
			pendingLevel = null;
			pendingOperation = null;
			frame = 0;
			fixedAccumulator = 0;
			OpenedURLs.Clear();
			ExternalEvals.Clear();
			JavaCalls.Clear();
			Sounds.Clear();
			Log.Clear();
			Exceptions.Clear();
			Quits = 0;
			ClickedButton = null;
			WebProxy = null;
			if (prefsFolder != null) {
				PrefsFolder = prefsFolder;
			}
			Time.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reload();
			Resources.Reset();
			Physics.gravity = new Vector3(0, -9.81f, 0);
			UnityEngine.Random.Reset();
			ResetStatics();
		}

		// The game's static fields go back to the values they had when its assembly was loaded; stand-ins with static state reset themselves.
		static void ResetStatics()
		{
			Assembly game = Assembly.Load("Assembly-CSharp");
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			if (gameStatics == null) {
				gameStatics = new Dictionary<FieldInfo, object>();
				foreach (Type t in game.GetTypes().Where(t => !t.IsGenericTypeDefinition)) {
					foreach (FieldInfo f in t.GetFields(flags).Where(f => !f.IsLiteral && !f.IsInitOnly)) {
						gameStatics[f] = f.GetValue(null);
					}
				}
			}
			foreach (var entry in gameStatics) {
				object value = entry.Value;
				Type type = value == null ? null : value.GetType();
				if (type != null && type.IsClass && type != typeof(string) && !type.IsArray && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
					value = Activator.CreateInstance(type);
				}
				entry.Key.SetValue(null, value);
			}
			foreach (Type t in typeof(EngineHost).Assembly.GetTypes()) {
				MethodInfo reset = t.GetMethod("ResetStandIn", BindingFlags.Static | BindingFlags.Public);
				if (reset != null) {
					reset.Invoke(null, null);
				}
			}
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// The first scene, as the player starts it: no OnLevelWasLoaded.
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			ApplyLoad(false);
		}

		// Turns a built object into an asset outside the scenes, as a prefab the inspector hands in.
		public static GameObject MakePrefab(GameObject go)
		{
			roots.Remove(go);
			foreach (GameObject part in go.Descendants()) {
				part.isAsset = true;
				behaviours.RemoveAll(b => b.gameObject == part);
			}
			return go;
		}

		internal static void Register(MonoBehaviour b)
		{
			if (b.gameObject.isAsset) {
				return;
			}
			behaviours.Add(b);
			if (pendingAwake != null) {
				pendingAwake.Add(b);
			} else {
				TryAwake(b);
			}
		}

		internal static void TryAwake(MonoBehaviour b)
		{
			if (!b.awoken && !b.destroyed && !b.gameObject.isAsset && pendingAwake == null && b.gameObject.activeInHierarchy) {
				b.awoken = true;
				Call(b, "Awake", null);
			}
		}

		// Creates objects (a scene, an instantiated prefab) whose Awake runs only once all of them exist.
		internal static void Build(Action build)
		{
			List<MonoBehaviour> outer = pendingAwake;
			List<MonoBehaviour> created = pendingAwake = new List<MonoBehaviour>();
			try {
				build();
			} finally {
				pendingAwake = outer;
			}
			if (outer != null) {
				outer.AddRange(created);
				return;
			}
			foreach (MonoBehaviour b in created) {
				TryAwake(b);
			}
		}

		internal static GameObject Clone(GameObject original)
		{
			GameObject result = null;
			Build(() => {
				var map = new Dictionary<Object, Object>();
				result = CloneTree(original, null, map);
				foreach (Component c in map.Values.OfType<Component>()) {
					RemapFields(c, map);
				}
			});
			return result;
		}

		static GameObject CloneTree(GameObject original, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.SetActive(original.activeSelf);
			map[original] = copy;
			if (parent != null) {
				copy.transform.parent = parent.transform;
			}
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localEulerAngles = original.transform.localEulerAngles;
			copy.transform.localScale = original.transform.localScale;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components.Skip(1)) {
				Component cc = copy.AddComponent(c.GetType());
				// Every instance field is copied, private unserialized ones too, and arrays or
				// lists stay shared with the original. Unity's Instantiate copies only serialized
				// fields and gives the copy its own arrays.
				foreach (FieldInfo f in Fields(c.GetType())) {
					f.SetValue(cc, f.GetValue(c));
				}
				if (c is Behaviour be) {
					((Behaviour)cc).enabled = be.enabled;
				}
				map[c] = cc;
			}
			foreach (GameObject child in original.children) {
				CloneTree(child, copy, map);
			}
			return copy;
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					yield return f;
				}
			}
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType())) {
				if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) {
					f.SetValue(c, mapped);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo found)) {
				for (Type t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				}
				methods[(type, name)] = found;
			}
			return found;
		}

		// Calls a message on one behaviour as Unity does: private methods too, an argument only if the method takes one, a returned IEnumerator runs as a coroutine.
		internal static bool Call(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) {
				return false;
			}
			try {
				object[] args = null;
				if (m.GetParameters().Length == 1) {
					Type p = m.GetParameters()[0].ParameterType;
					args = new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
				}
				if (m.Invoke(b, args) is IEnumerator routine) {
					StartCoroutine(b, routine);
				}
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
			return true;
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
				received |= Call(b, name, value);
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, frame = frame };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Report(e);
				more = false;
			}
			if (!more) {
				coroutines.Remove(c);
				return;
			}
			c.waiting = c.routine.Current;
			c.frame = frame;
			if (c.waiting is WaitForSeconds w) {
				c.resumeAt = Time.time + w.seconds;
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.waiting) {
			case WaitForSeconds _:
				return Time.time >= c.resumeAt;
			case WaitForFixedUpdate _:
				return false;
			case WWW www:
				www.Wait();
				return true;
			case AsyncOperation op:
				return op.isDone;
			default:
				return c.frame < frame;
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy) {
					yield return b;
				}
			}
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(c);
				} else if (ready(c)) {
					Advance(c);
				}
			}
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds * 60f);
			for (int i = 0; i < frames; i++) {
				Step();
			}
		}

		// One frame of 1/60 s: Start, FixedUpdate (scaled time), Update, coroutines, OnGUI, then a requested scene load.
		public static void Step()
		{
			const float dt = 1f / 60f;
			frame++;
			Time.Advance(dt);
			foreach (MonoBehaviour b in Live().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start", null);
			}
			fixedAccumulator += dt * Time.timeScale;
			while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Live().Where(b => b.started)) {
					Call(b, "FixedUpdate", null);
				}
				ResumeCoroutines(c => c.waiting is WaitForFixedUpdate);
			}
			// Unity follows Update with LateUpdate; this stub sends no LateUpdate.
			foreach (MonoBehaviour b in Live().Where(b => b.started)) {
				Call(b, "Update", null);
			}
			ResumeCoroutines(c => !(c.waiting is WaitForFixedUpdate) && Ready(c));
			// OnGUI runs once per frame here, where Unity calls it once per GUI event (at least
			// layout and repaint), so there are fewer calls.
			foreach (MonoBehaviour b in Live().Where(b => b.started)) {
				Call(b, "OnGUI", null);
			}
			ClickedButton = null;
			Input.EndFrame();
			ApplyLoad(true);
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Live()) {
				Call(b, "OnApplicationPause", paused);
			}
		}

		internal static void RequestLoad(string name, bool additive, AsyncOperation operation)
		{
			pendingLevel = name;
			pendingAdditive = additive;
			pendingOperation = operation;
		}

		static void ApplyLoad(bool notify)
		{
			if (pendingLevel == null) {
				return;
			}
			string name = pendingLevel;
			bool additive = pendingAdditive;
			AsyncOperation operation = pendingOperation;
			pendingLevel = null;
			pendingOperation = null;
			if (!scenes.TryGetValue(name, out Action build)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive) {
				foreach (GameObject go in roots.ToArray()) {
					if (!go.persistent) {
						Object.Destroy(go);
					}
				}
				behaviours.RemoveAll(b => b.destroyed);
				Application.loadedLevelName = name;
			}
			Build(build);
			if (operation != null) {
				operation.isDone = true;
			}
			if (notify && !additive) {
				// The index is the scene's place in registration order. Unity passes the build
				// settings index, so the two agree only if scenes are registered in build order.
				int index = scenes.Keys.ToList().IndexOf(name);
				foreach (MonoBehaviour b in Live()) {
					Call(b, "OnLevelWasLoaded", index);
				}
			}
		}
	}
}

// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours, as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;
		private string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) {
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// Gives only the name; Unity's ToString adds the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be cloned: a component throws InvalidCastException here, where
			// Unity clones its object and returns the matching component.
			GameObject clone = EngineHost.Clone((GameObject)original);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		/// <summary>
		/// Destruction is immediate, so the object equals null at once, and no OnDisable or
		/// OnDestroy is sent. Unity delays destruction to the end of the frame and sends both.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go) {
				if (go.parentObject != null) {
					go.parentObject.children.Remove(go);
				}
				EngineHost.roots.Remove(go);
				go.MarkDestroyed();
			} else if (obj is Component c && !IsNull(c)) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : (GameObject)obj;
			// A child object makes its whole root persistent; Unity applies DontDestroyOnLoad only
			// to root objects.
			go.transform.root.gameObject.persistent = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject root in EngineHost.roots.ToArray()) {
				Component found = root.FindInChildren(type, false);
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal List<GameObject> children = new List<GameObject>();
		internal GameObject parentObject;
		internal bool persistent;
		internal bool isAsset;
		bool _active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (!asset) {
				EngineHost.roots.Add(this);
			}
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && !destroyed && (parentObject == null || parentObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			// Unlike Unity, no OnEnable or OnDisable is sent; activating only runs Awake for
			// behaviours that never had it.
			_active = value;
			if (value) {
				foreach (GameObject go in Descendants()) {
					foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
						EngineHost.TryAwake(b);
					}
				}
			}
		}

		internal IEnumerable<GameObject> Descendants()
		{
			yield return this;
			foreach (GameObject child in children.ToArray()) {
				foreach (GameObject go in child.Descendants()) {
					yield return go;
				}
			}
		}

		internal void MarkDestroyed()
		{
			foreach (GameObject go in Descendants().ToArray()) {
				go.destroyed = true;
				foreach (Component c in go.components) {
					c.destroyed = true;
				}
			}
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) {
				EngineHost.Register(b);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

		internal Component FindInChildren(Type type, bool includeInactive)
		{
			return ComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) {
				yield break;
			}
			foreach (Component c in components.ToArray()) {
				if (type.IsInstanceOfType(c)) {
					yield return c;
				}
			}
			foreach (GameObject child in children.ToArray()) {
				foreach (Component c in child.ComponentsInChildren(type, includeInactive)) {
					yield return c;
				}
			}
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)FindInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		public T GetComponentInParent<T>() where T : Component
		{
			for (GameObject go = this; go != null; go = go.parentObject) {
				if (go.activeInHierarchy && go.GetComponent(typeof(T)) is T found) {
					return found;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject go in Descendants().ToArray()) {
				if (go.activeInHierarchy) {
					received |= EngineHost.Send(go, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// The name must match whole; Unity also reads "/" as a path through parents.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in EngineHost.roots.ToArray()) {
				foreach (GameObject go in root.Descendants()) {
					if (go.name == name && go.activeInHierarchy) {
						return go;
					}
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() where T : Component { return gameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 _localPosition;
		Vector3 _localEuler;
		public Vector3 localScale = Vector3.one;

		// plain: a parent only moves and turns its children by adding its position and angles
		public Transform parent {
			get { return gameObject.parentObject == null ? null : gameObject.parentObject.transform; }
			set {
				Vector3 pos = position;
				Vector3 euler = eulerAngles;
				GameObject go = gameObject;
				if (go.parentObject != null) {
					go.parentObject.children.Remove(go);
				} else {
					EngineHost.roots.Remove(go);
				}
				go.parentObject = value == null ? null : value.gameObject;
				if (value != null) {
					value.gameObject.children.Add(go);
				} else if (!go.isAsset && !go.destroyed) {
					EngineHost.roots.Add(go);
				}
				position = pos;
				eulerAngles = euler;
			}
		}

		public Transform root { get { return parent == null ? this : parent.root; } }
		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 position {
			get { return parent == null ? _localPosition : parent.position + _localPosition; }
			set { _localPosition = parent == null ? value : value - parent.position; }
		}
		public Vector3 localEulerAngles { get { return _localEuler; } set { _localEuler = value; } }
		public Vector3 eulerAngles {
			get { return parent == null ? _localEuler : parent.eulerAngles + _localEuler; }
			set { _localEuler = parent == null ? value : value - parent.eulerAngles; }
		}
		public Vector3 up { get { return Vector3.Rotate(eulerAngles, Vector3.up); } }

		/// <summary>
		/// Angles add per axis and are never wrapped into 0–360, unlike Unity's Rotate, which
		/// composes rotations.
		/// </summary>
		public void Rotate(Vector3 eulers) { _localEuler += eulers; }

		public Transform Find(string name)
		{
			// Only a direct child's exact name matches; Unity also accepts a path such as "a/b".
			GameObject child = gameObject.children.FirstOrDefault(c => c.name == name);
			return child == null ? null : child.transform;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return gameObject.children.Select(c => c.transform).ToList().GetEnumerator(); }
	}
}

// Stand-in for the Unity engine's object model (part of the UnityEngine stand-in in stubs/; not the engine):
// Object, Component, Behaviour, MonoBehaviour and GameObject with Unity's rules for null, activation,
// messages, cloning and destruction. The frame loop that calls the messages is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Of HideFlags, only None and HideAndDontSave are defined in this stub; Unity's enum also has
	/// other members, such as HideInHierarchy and DontSave, and 61 is a combination of its bits.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public class Object {
		static int nextSceneId = 0;
		static int nextRuntimeId = 0;
		int instanceId;
		internal bool destroyed;
		string _name = "";

		public Object() {
			instanceId = Engine.buildingScene ? ++nextSceneId : --nextRuntimeId;
		}

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return instanceId; }

		internal bool alive { get { return !destroyed; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (obj) {
				Engine.QueueDestroy(obj, Time.time + t);
			}
		}
		public static void DestroyImmediate(Object obj) {
			if (obj) {
				obj.DestroyNow();
			}
		}
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) {
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original) { return Clone(original, null); }

		static Object Clone(Object original, Action<Transform> place) {
			if (!original) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			// Only a GameObject or a component can be cloned here. Any other Object, such as a
			// Material, fails this cast with InvalidCastException, while Unity copies it.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy;
			Engine.BeginDeferred();
			try {
				copy = GameObject.CloneHierarchy(source, place);
			} finally {
				Engine.EndDeferred();
			}
			if (original is GameObject) {
				return copy;
			}
			int index = source.components.IndexOf((Component)original);
			return copy.components[index];
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (GameObject go in GameObject.all.ToArray()) {
				if (!go.activeInHierarchy || go.isAsset) {
					continue;
				}
				if (type.IsInstanceOfType(go)) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
			}
			// As the engine does, the array's own type is the type asked for.
			Array typed = Array.CreateInstance(type, found.Count);
			Array.Copy(found.ToArray(), typed, found.Count);
			return (Object[])typed;
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public bool CompareTag(string tag) { return owner.CompareTag(tag); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

		// The physics engine's part for built-in components (rigid bodies, vehicles): called in each fixed step.
		internal virtual void EngineFixedStep(float dt) { }

		internal override void DestroyNow() {
			if (destroyed) {
				return;
			}
			// Destroying a Transform removes its whole GameObject in this stub. Unity refuses, and
			// logs an error asking for Destroy to be called on the game object instead.
			if (this is Transform) {
				owner.DestroyNow();
				return;
			}
			if (this is Behaviour b && owner.activeInHierarchy) {
				b.Deactivate();
			}
			if (this is MonoBehaviour m && m.awoken) {
				Engine.Call(m, "OnDestroy");
			}
			owner.components.Remove(this);
			Engine.Forget(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal bool enableCalled;
		internal bool enabledSilently { set { _enabled = value; } }

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				if (owner != null && owner.activeInHierarchy && !owner.isAsset && !Engine.IsDeferred) {
					if (value) {
						Activate();
					} else {
						Deactivate();
					}
				}
			}
		}

		// Called when this behaviour becomes live (enabled on an active object): Awake once, then OnEnable.
		internal virtual void Activate() {
			if (this is MonoBehaviour m && !m.awoken) {
				m.awoken = true;
				Engine.Call(m, "Awake");
				if (destroyed || !owner.activeInHierarchy) {
					return;
				}
			}
			if (_enabled && !enableCalled) {
				enableCalled = true;
				OnEngineEnable();
			}
		}
		internal void Deactivate() {
			if (enableCalled) {
				enableCalled = false;
				OnEngineDisable();
			}
		}
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public MonoBehaviour() {
			Engine.Track(this);
		}

		internal override void OnEngineEnable() { Engine.Call(this, "OnEnable"); }
		internal override void OnEngineDisable() { Engine.Call(this, "OnDisable"); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class GameObject : Object {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool _activeSelf = true;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			all.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy {
			get {
				return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
			}
		}
		internal bool live { get { return activeInHierarchy && !transform.root.gameObject.isAsset && !destroyed; } }

		public void SetActive(bool value) {
			if (_activeSelf == value) {
				return;
			}
			bool wasLive = live;
			if (!value && wasLive) {
				Engine.Deactivate(this);
			}
			_activeSelf = value;
			if (value && live) {
				Engine.Activate(this);
			}
		}

		void Attach(Component c) {
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (live && c is Behaviour b) {
				Engine.Activate(b);
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t) {
					return t;
				}
			}
			return default(T);
		}
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> found, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) {
				return;
			}
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform) {
				Collect(child.gameObject, found, includeInactive);
			}
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>
		/// This stub also delivers the message when the object is inactive. Unity sends no message
		/// to a deactivated object.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour m && !m.destroyed) {
					received |= Engine.Call(m, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in all) {
				if (go.name == name && go.activeInHierarchy && !go.isAsset && !go.transform.root.gameObject.isAsset) {
					return go;
				}
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, while Unity throws a
		/// UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return all.Where(go => go.tag == tag && go.live).ToArray();
		}

		/// <summary>
		/// Every primitive here gets an empty Mesh and, except the cube, a MeshCollider. Unity
		/// gives each the built-in mesh of its shape, a SphereCollider for the sphere and a
		/// CapsuleCollider for the capsule and cylinder.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) {
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Cube) {
				go.AddComponent<BoxCollider>();
			} else {
				go.AddComponent<MeshCollider>();
			}
			return go;
		}

		internal override void DestroyNow() {
			if (destroyed) {
				return;
			}
			if (live) {
				Engine.Deactivate(this);
			}
			foreach (Transform child in transform.Cast<Transform>().ToArray()) {
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour m && m.awoken) {
					Engine.Call(m, "OnDestroy");
				}
				Engine.Forget(c);
				c.destroyed = true;
			}
			transform.DetachFromParent();
			all.Remove(this);
			destroyed = true;
		}

		// Instantiate: a copy of the whole hierarchy; references into the copied hierarchy point at the copy.
		internal static GameObject CloneHierarchy(GameObject source, Action<Transform> place) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyObjects(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray()) {
				if (pair.Key is Component from && !(from is Transform)) {
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			if (place != null) {
				place(copy.transform);
			}
			if (copy.live) {
				Engine.Activate(copy);
			}
			return copy;
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			if (parent != null) {
				copy.transform.SetParent(parent, false);
			}
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				var cc = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform) {
				CopyObjects(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Behaviour fb) {
				((Behaviour)to).enabledSilently = fb.enabled;
			}
			bool builtIn = (from.GetType().Namespace ?? "").StartsWith("UnityEngine");
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (builtIn || Serialized(f)) {
						f.SetValue(to, CopyValue(f.GetValue(from), map, builtIn));
					}
				}
			}
		}

		static bool Serialized(FieldInfo f) {
			if (f.IsNotSerialized || f.IsInitOnly) {
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow) {
			if (value is Object o) {
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) {
				return value;
			}
			Type type = value.GetType();
			if (value is Array array) {
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map, shallow), i);
				}
				return copy;
			}
			if (value is IList list && type.IsGenericType) {
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) {
					copy.Add(CopyValue(item, map, shallow));
				}
				return copy;
			}
			if (!shallow && (type.IsValueType || type.IsSerializable) && !(value is Delegate)) {
				object copy = type.IsValueType ? value : Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (type.IsValueType || Serialized(f)) {
						f.SetValue(copy, CopyValue(f.GetValue(value), map, shallow));
					}
				}
				return copy;
			}
			// In a user script, an object of a class without [Serializable] ends up shared between
			// the source and the clone here. Unity does not serialize such a field, so its clone
			// keeps its own initial value.
			return value;
		}
	}
}

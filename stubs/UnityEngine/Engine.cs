// Stand-in for the Unity engine's player loop (part of the UnityEngine stand-in in stubs/; not the engine).
// A host registers scenes (code that builds their objects), resources and input, and calls Step once a frame:
// Start, FixedUpdate (fixed step) with the physics hook, Update, coroutines, LateUpdate, OnGUI, end-of-frame
// coroutines, deferred destroys and scene loads, in Unity's order. Time, Application, Debug, PlayerPrefs,
// Input, Screen and Resources follow it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public static class Engine {
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> pending = new List<Object>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo[]> methods = new Dictionary<Tuple<Type, string>, MethodInfo[]>();
		static int deferDepth;
		static AsyncOperation pendingLoad;
		static int pendingLoadIndex = -1;

		internal static bool buildingScene;
		internal static bool inFixedStep;
		internal static int loadedLevel;

		// The length of one frame, in real seconds.
		public static float frameTime = 0.02f;
		public static bool quitRequested;
		// What OnGUI drew in the last frame: the texts of its labels and buttons, and a button pressed for the next frame.
		public static readonly List<string> gui = new List<string>();
		public static string guiPress;

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void RegisterResource(string name, Object asset) { resources[name] = asset; }
		internal static Object LoadResource(string name) { return resources.TryGetValue(name, out Object o) ? o : null; }

		// A prefab asset: its objects live outside every scene and run no scripts until instantiated.
		public static GameObject NewPrefab(string name) {
			var go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		// Clears every object, time, input and the PlayerPrefs cache: a fresh start of the player.
		public static void Reset() {
			foreach (GameObject go in GameObject.all.ToArray()) {
				go.DestroyNow();
			}
			GameObject.all.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pending.Clear();
			scenes.Clear();
			resources.Clear();
			deferDepth = 0;
			pendingLoad = null;
			pendingLoadIndex = -1;
			buildingScene = false;
			loadedLevel = 0;
			quitRequested = false;
			gui.Clear();
			guiPress = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
		}

		// Loads the first registered scene, as the player does when it starts.
		public static void Boot() {
			pendingLoadIndex = 0;
			pendingLoad = new AsyncOperation();
			DoLoad();
		}

		internal static AsyncOperation LoadScene(string name, int frames = 1) {
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation { done = true };
			}
			return LoadScene(index, frames);
		}
		internal static AsyncOperation LoadScene(int index, int frames = 1) {
			pendingLoadIndex = index;
			pendingLoad = new AsyncOperation { frames = frames, framesLeft = frames };
			return pendingLoad;
		}

		static void DoLoad() {
			AsyncOperation op = pendingLoad;
			int index = pendingLoadIndex;
			pendingLoad = null;
			foreach (GameObject go in GameObject.all.ToArray()) {
				if (go.transform.parent == null && !go.keepOnLoad && !go.isAsset) {
					go.DestroyNow();
				}
			}
			buildingScene = true;
			BeginDeferred();
			try {
				scenes[index].Value();
				loadedLevel = index;
				Console.WriteLine("[engine] Loaded scene " + scenes[index].Key);
			} finally {
				buildingScene = false;
				EndDeferred();
			}
			op.done = true;
		}

		internal static void Track(MonoBehaviour m) { behaviours.Add(m); }
		internal static void Forget(Component c) {
			if (c is MonoBehaviour m) {
				behaviours.Remove(m);
				StopCoroutines(m);
			}
		}

		internal static bool IsDeferred { get { return deferDepth > 0; } }
		internal static void BeginDeferred() { deferDepth++; }
		internal static void EndDeferred() {
			if (--deferDepth > 0) {
				return;
			}
			Object[] list = pending.ToArray();
			pending.Clear();
			foreach (Object o in list) {
				if (o is GameObject go) {
					if (go.live) {
						Activate(go);
					}
				} else if (o is Behaviour b && b && b.gameObject.live) {
					b.Activate();
				}
			}
		}

		internal static void Activate(GameObject go) {
			if (deferDepth > 0) {
				pending.Add(go);
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				if (c is Behaviour b && !b.destroyed && go.live) {
					b.Activate();
				}
			}
			foreach (Transform child in go.transform) {
				if (child.gameObject.activeSelf && go.live) {
					Activate(child.gameObject);
				}
			}
		}
		internal static void Activate(Behaviour b) {
			if (deferDepth > 0) {
				pending.Add(b);
			} else {
				b.Activate();
			}
		}
		internal static void Deactivate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is Behaviour b) {
					b.Deactivate();
				}
				if (c is MonoBehaviour m) {
					StopCoroutines(m);
				}
			}
			foreach (Transform child in go.transform) {
				Deactivate(child.gameObject);
			}
		}

		internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

		// Sends a Unity message by reflection: the most derived declaration wins, private and static ones included; an
		// optional parameter that is sent no value takes its default.
		internal static bool Call(MonoBehaviour m, string name, object value = null, bool hasValue = false) {
			MethodInfo[] found = Find(m.GetType(), name);
			if (found.Length == 0) {
				return false;
			}
			MethodInfo method = null;
			foreach (MethodInfo mi in found) {
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType || ps[0].HasDefaultValue : ps[0].ParameterType.IsInstanceOfType(value))) {
					method = mi;
					break;
				}
				if (ps.Length == 0 && (method == null || !hasValue)) {
					method = mi;
				}
				if (ps.Length == 1 && !hasValue && method == null) {
					method = mi;
				}
			}
			if (method == null) {
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { value == null && parameters[0].HasDefaultValue ? parameters[0].DefaultValue : value };
			try {
				object result = method.Invoke(m, args);
				if (result is IEnumerator routine) {
					StartCoroutine(m, routine);
				}
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
			}
			return true;
		}

		static MethodInfo[] Find(Type type, string name) {
			var key = Tuple.Create(type, name);
			if (methods.TryGetValue(key, out MethodInfo[] found)) {
				return found;
			}
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo[] here = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod).ToArray();
				if (here.Length > 0) {
					found = here;
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		static void LogException(Exception e) {
			Debug.Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, e.StackTrace);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) {
				coroutines.Add(co);
			}
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine co in coroutines) {
				if (co.owner == (object)owner) {
					co.done = true;
				}
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void Advance(Coroutine co) {
			while (true) {
				IEnumerator top = co.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					LogException(e);
					co.done = true;
					return;
				}
				if (!moved) {
					co.stack.Pop();
					if (co.stack.Count == 0) {
						co.done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = current;
				if (current is WaitForSeconds w) {
					co.resumeAt = Time.time + w.seconds;
				}
				return;
			}
		}

		static void ResumeCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || !co.owner) {
					co.done = true;
					continue;
				}
				object w = co.waitingOn;
				bool ready;
				if (w is WaitForEndOfFrame) {
					ready = endOfFrame;
				} else if (endOfFrame) {
					ready = false;
				} else if (w is WaitForSeconds) {
					ready = Time.time >= co.resumeAt;
				} else if (w is AsyncOperation op) {
					ready = op.isDone;
				} else if (w is Coroutine inner) {
					ready = inner.done;
				} else {
					ready = true;
				}
				if (ready) {
					Advance(co);
				}
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void RunStarts() {
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (!m.started && m.enableCalled && !m.destroyed) {
					m.started = true;
					Call(m, "Start");
				}
			}
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (m.started && m.enableCalled && !m.destroyed) {
					Call(m, message);
				}
			}
		}

		// One frame of the player loop.
		public static void Step() {
			Time.BeginFrame(frameTime);
			RunStarts();
			// Unity caps the fixed steps of one frame by Time.maximumDeltaTime; here there is no
			// cap, so a long frameTime runs every fixed step that fits. For example, frameTime 0.1
			// with fixedDeltaTime 0.02 runs about five FixedUpdate steps in that frame.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.fixedTime += Time.fixedDeltaTime;
				inFixedStep = true;
				Broadcast("FixedUpdate");
				foreach (GameObject go in GameObject.all.ToArray()) {
					if (go.live) {
						foreach (Component c in go.components.ToArray()) {
							if (!(c is Behaviour b) || b.enabled) {
								c.EngineFixedStep(Time.fixedDeltaTime);
							}
						}
					}
				}
				inFixedStep = false;
			}
			RunStarts();
			Broadcast("Update");
			ResumeCoroutines(false);
			Broadcast("LateUpdate");
			gui.Clear();
			// Unity sends OnGUI at least twice a frame (a layout event and a repaint event) and
			// again for each input event; here it is sent once a frame.
			Broadcast("OnGUI");
			guiPress = null;
			ResumeCoroutines(true);
			foreach (var d in destroyQueue.ToArray()) {
				if (d.Value <= Time.time) {
					destroyQueue.Remove(d);
					if (d.Key) {
						d.Key.DestroyNow();
					}
				}
			}
			Input.EndFrame();
			if (pendingLoad != null && --pendingLoad.framesLeft <= 0) {
				DoLoad();
			}
		}

		// The physics engine's part: a collider enters a trigger. Both objects, and the objects of their
		// rigid bodies, get OnTriggerEnter with the other collider.
		public static void ReportTrigger(Collider trigger, Collider other, string message = "OnTriggerEnter") {
			Notify(trigger, other, message);
			Notify(other, trigger, message);
		}
		// The physics engine's part: a collision between two bodies.
		public static void ReportCollision(Collider a, Collider b, Vector3 relativeVelocity) {
			Notify(a, new Collision(a, b, relativeVelocity), "OnCollisionEnter");
			Notify(b, new Collision(b, a, relativeVelocity * -1f), "OnCollisionEnter");
		}
		static void Notify(Collider to, object arg, string message) {
			if (!to || !to.gameObject.live) {
				return;
			}
			to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) {
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
	}
	// A scene load that takes its frames: a synchronous one completes at the end of the frame, an asynchronous
	// one after a loading time, its progress rising meanwhile.
	public class AsyncOperation : YieldInstruction {
		internal bool done;
		internal int frames = 1;
		internal int framesLeft;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0.9f * (frames - framesLeft) / frames; } }
	}

	public static class Time {
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Unity's realtimeSinceStartup is wall-clock time; here it is the sum of the simulated
		/// frame lengths, the same value as unscaledTime.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		static float frameDelta;
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta; } }

		internal static void BeginFrame(float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			frameDelta = dt * timeScale;
			time += frameDelta;
		}
		internal static void Reset() {
			time = unscaledTime = unscaledDeltaTime = frameDelta = fixedTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug {
		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, ""); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, ""); }
		/// <summary>
		/// Unity pauses the editor here; this only logs a line.
		/// </summary>
		public static void Break() { Write(LogType.Log, "Debug.Break", ""); }

		internal static void Write(LogType type, object message, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Report(text, stackTrace ?? "", type);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Report(string condition, string stackTrace, LogType type) {
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		/// <summary>
		/// These are fixed values: the platform always reads Android, isEditor false and isPlaying
		/// true, whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static void LoadLevel(int index) { Engine.LoadScene(index); }
		/// <summary>
		/// Loads are counted in Steps, not done in the background. An async load finishes at the
		/// end of its 25th Step, and LoadLevel at the end of the next Step.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadScene(name, 25); }
		/// <summary>
		/// Nothing is opened; the address is only logged.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
		/// <summary>
		/// Unity closes the player here; this only sets quitRequested for the host. Step does not
		/// read that flag, so frames go on for as long as the host calls Step.
		/// </summary>
		public static void Quit() {
			Debug.Log("Application.Quit");
			PlayerPrefs.Save();
			Engine.quitRequested = true;
		}
	}

	// Kept in the file that the environment variable PLAYERPREFS_FILE names (default: playerprefs.txt in the
	// working folder), so progress survives a restart; Save writes it.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; } }

		static Dictionary<string, object> store {
			get {
				if (values == null) {
					values = new Dictionary<string, object>();
					if (File.Exists(path)) {
						foreach (string line in File.ReadAllLines(path)) {
							string[] parts = line.Split('\t');
							if (parts.Length == 3) {
								string key = Unescape(parts[0]);
								string v = Unescape(parts[2]);
								values[key] = parts[1] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
									: parts[1] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
							}
						}
					}
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		public static IEnumerable<KeyValuePair<string, object>> All { get { return store.OrderBy(p => p.Key, StringComparer.Ordinal); } }

		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static void DeleteAll() { store.Clear(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return store.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return store.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return store.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
		public static void SetString(string key, string value) { store[key] = value; }

		public static void Save() {
			var text = new StringBuilder();
			foreach (var pair in All) {
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string v = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(path, text.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) {
			var text = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
				} else {
					text.Append(s[i]);
				}
			}
			return text.ToString();
		}
	}

	public enum KeyCode { None = 0, Escape = 27, E = 101, J = 106, N = 110, S = 115, W = 119 }

	// Fed by the host: keys pressed for one frame, the accelerometer and taps at a screen position.
	public static class Input {
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static bool mouseUp;

		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static void PressKey(KeyCode key) { down.Add(key); }
		public static void Tap(Vector3 position) {
			mousePosition = position;
			mouseUp = true;
		}

		/// <summary>
		/// A key counts only in the frame it was pressed, because EndFrame clears it. So GetKey,
		/// unlike Unity's, is not true while a key is held, and it gives the same answer as
		/// GetKeyDown.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		// No joystick or keyboard axes on the device.
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		// A tap is down and up within a frame: no button is held.
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		internal static void EndFrame() {
			down.Clear();
			mouseUp = false;
		}
		internal static void Reset() {
			EndFrame();
			acceleration = Vector3.zero;
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen {
		/// <summary>
		/// Settable here, read-only in Unity; these defaults stand for the device's screen.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Resources {
		/// <summary>
		/// Only objects passed to Engine.RegisterResource can load, and no asset files are
		/// searched. A path that was never registered, or an object of another type, gives null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Engine.LoadResource(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// Frees nothing and is done at once, while Unity's operation completes later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
}

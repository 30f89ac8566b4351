// Stand-in for the Unity engine's player loop: scenes, message calls, frames, coroutines, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<GameObject> taps = new List<GameObject>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int loading = -1, suspended;
		const float physicsStep = .02f;
		static float physicsTime;
		internal static int activeScene;
		internal static AsyncOperation pendingLoad;

		// The scenes in build order; a builder makes the scene's objects with new GameObject().
		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static string SceneName(int index) { return scenes[index].Key; }
		internal static int SceneIndex(string name) {
			for (int i = 0; i < scenes.Count; i++) { if (scenes[i].Key == name) { return i; } }
			throw new ArgumentException("Scene '" + name + "' is not in the build");
		}
		internal static void RequestLoad(int index) { loading = index; }

		// Runs a builder as a scene load does: the objects it makes wake only once it returns.
		static void build(Action builder) {
			suspended++;
			var before = objects.Count;
			try { builder(); } finally { suspended--; }
			foreach (var go in objects.GetRange(before, objects.Count - before)) {
				if (go.transform.parent == null) { RefreshActive(go); }
			}
		}

		public static void LoadScene(int index) {
			foreach (var go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) { destroyNow(go); }
			}
			activeScene = index;
			build(scenes[index].Value);
		}

		// Every live object with this name (or a path PARENT/NAME ending in it).
		public static List<GameObject> FindAll(string path) {
			var found = new List<GameObject>();
			var parts = path.Split('/');
			foreach (var go in objects) {
				if (go.destroyed || plainName(go) != parts[parts.Length - 1]) { continue; }
				var t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) { match = (t = t.parent) != null && plainName(t.gameObject) == parts[i]; }
				if (match) { found.Add(go); }
			}
			return found;
		}
		static string plainName(GameObject go) { return go.name.EndsWith("(Clone)") ? go.name.Substring(0, go.name.Length - 7) : go.name; }
		public static IList<GameObject> Objects { get { return objects.AsReadOnly(); } }

		// Only an active object with an enabled collider can be touched.
		public static bool Tappable(GameObject go) {
			if (go.destroyed || !go.activeInHierarchy) { return false; }
			foreach (var col in go.GetComponents<Collider>()) { if (col.enabled) { return true; } }
			return false;
		}

		// A tap reaches the object in the next frame, as a touch on its collider does.
		public static void Tap(GameObject go) { taps.Add(go); }

		/// <summary>
		/// One frame runs taps (OnMouseDown), pending Start calls, Update, coroutines, physics
		/// steps, due destroys and scene loads, in that order; Unity steps physics before Update,
		/// and this loop sends no FixedUpdate or LateUpdate.
		/// </summary>
		public static void RunFrame(float deltaTime) {
			Time.advance(deltaTime);
			Input.beginFrame();
			foreach (var go in taps.ToArray()) {
				if (Tappable(go)) { send(go, "OnMouseDown"); }
			}
			taps.Clear();
			runStarts();
			foreach (var b in behaviours()) {
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { call(b, "Update"); }
			}
			stepCoroutines();
			// Physics runs in fixed steps, as the engine's does: forces added since the last step act
			// for one step, so a push does not grow with the frame's length.
			for (; physicsTime + physicsStep <= Time.time; physicsTime += physicsStep) {
				foreach (var go in objects.ToArray()) {
					var body = go.GetComponent<Rigidbody>();
					if (body != null && go.activeInHierarchy) { body.step(physicsStep); }
				}
			}
			for (int i = 0; i < destroys.Count; i++) {
				if (destroys[i].Value <= Time.time) { destroyNow(destroys[i].Key); destroys.RemoveAt(i--); }
			}
			if (loading < 0 && pendingLoad != null && pendingLoad.allowSceneActivation) { loading = pendingLoad.sceneIndex; }
			if (loading >= 0) {
				int index = loading;
				loading = -1;
				LoadScene(index);
				if (pendingLoad != null && pendingLoad.sceneIndex == index) { pendingLoad.isDone = true; pendingLoad = null; }
			}
			Input.endFrame();
		}

		static List<Behaviour> behaviours() {
			var list = new List<Behaviour>();
			foreach (var go in objects.ToArray()) {
				if (go.destroyed) { continue; }
				foreach (var c in go.components.ToArray()) { if (c is Behaviour) { list.Add((Behaviour)c); } }
			}
			return list;
		}

		internal static void Register(GameObject go) {
			if (objects.Contains(go)) { return; }
			go.live = true;
			objects.Add(go);
			foreach (var child in go.transform.children) { Register(child.gameObject); }
		}

		// Sends Awake, OnEnable and OnDisable as a subtree's activeInHierarchy changes.
		// Children wake before their parent, so a parent's Start sees its children started.
		internal static void RefreshActive(GameObject go) {
			if (suspended > 0 || !go.live || go.destroyed) { return; }
			foreach (var child in go.transform.children.ToArray()) { RefreshActive(child.gameObject); }
			bool active = go.activeInHierarchy;
			foreach (var c in go.components.ToArray()) {
				var b = c as Behaviour;
				if (b == null || b.destroyed) { continue; }
				if (active) { Activate(b); }
				else if (b.onEnableDone) { SetEnabledState(b, false); }
			}
			if (!active) { StopCoroutines(go); }
		}

		internal static void Activate(Component c) {
			var b = c as Behaviour;
			if (b == null || suspended > 0 || !c.gameObject.activeInHierarchy) { return; }
			if (!b.awoken) {
				b.awoken = true;
				Cloner.Normalize(b);
				call(b, "Awake");
			}
			if (b.enabled && !b.onEnableDone && !b.destroyed && b.gameObject.activeInHierarchy) { SetEnabledState(b, true); }
		}

		internal static void SetEnabledState(Behaviour b, bool enabled) {
			b.onEnableDone = enabled;
			call(b, enabled ? "OnEnable" : "OnDisable");
			if (enabled && !b.started && !pendingStarts.Contains(b)) { pendingStarts.Add(b); }
		}

		static void runStarts() {
			while (pendingStarts.Count > 0) {
				var list = pendingStarts.ToArray();
				pendingStarts.Clear();
				foreach (var b in list) {
					if (b.destroyed || b.started) { continue; }
					if (!b.enabled || !b.gameObject.activeInHierarchy) { continue; }
					b.started = true;
					call(b, "Start");
				}
			}
		}

		static void send(GameObject go, string message) {
			foreach (var c in go.components.ToArray()) { if (c is MonoBehaviour) { call((Behaviour)c, message); } }
		}

		// Calls a message method found on the most derived type first, private ones too.
		static void call(Behaviour b, string message) {
			var type = b.GetType();
			MethodInfo m;
			string key = type.AssemblyQualifiedName + ":" + message;
			if (!methods.TryGetValue(key, out m)) {
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			if (m == null) { return; }
			try {
				var result = m.Invoke(b, null);
				// Any message that returns an IEnumerator runs as a coroutine here, Awake
				// included; in Unity, Awake cannot be a coroutine.
				if (result is IEnumerator && b is MonoBehaviour) { ((MonoBehaviour)b).StartCoroutine((IEnumerator)result); }
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (var co in coroutines) { if (co.owner == owner) { co.stopped = true; } }
		}
		static void StopCoroutines(GameObject go) {
			foreach (var co in coroutines) { if (co.owner.gameObject == go) { co.stopped = true; } }
		}

		static void stepCoroutines() {
			foreach (var co in coroutines.ToArray()) {
				if (co.stopped || co.done || co.owner.destroyed) { co.stopped = true; continue; }
				if (co.lastFrame == Time.frameCount || !ready(co.waitingOn)) { continue; }
				step(co);
			}
			coroutines.RemoveAll(co => co.stopped || co.done);
		}

		static bool ready(object wait) {
			if (wait is float) { return Time.time >= (float)wait; }
			if (wait is WWW) { return ((WWW)wait).isDone; }
			if (wait is AsyncOperation) { return ((AsyncOperation)wait).isDone; }
			if (wait is Coroutine) { return ((Coroutine)wait).done || ((Coroutine)wait).stopped; }
			// Any other yielded value, such as null or WaitForEndOfFrame, resumes in the next
			// frame; Unity resumes WaitForEndOfFrame at the end of the same frame and
			// WaitForFixedUpdate after the next fixed update.
			return true;
		}

		static void step(Coroutine co) {
			co.lastFrame = Time.frameCount;
			while (!co.stopped) {
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); } catch (Exception e) {
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (!moved) {
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitingOn = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).seconds) : y;
				return;
			}
		}

		internal static void QueueDestroy(Object obj, float time) { destroys.Add(new KeyValuePair<Object, float>(obj, time)); }

		static void destroyNow(Object obj) {
			if (obj.destroyed) { return; }
			var go = obj as GameObject;
			if (go == null) {
				var c = (Component)obj;
				var b = c as Behaviour;
				if (b != null && b.onEnableDone) { SetEnabledState(b, false); }
				if (b != null && b.awoken) { call(b, "OnDestroy"); }
				if (b is MonoBehaviour) { StopCoroutines((MonoBehaviour)b); }
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			bool wasActive = go.activeInHierarchy;
			go.activeFlag = false;
			if (wasActive) { RefreshActive(go); }
			destroyTree(go);
			if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
		}

		static void destroyTree(GameObject go) {
			foreach (var c in go.components.ToArray()) {
				var b = c as Behaviour;
				if (b != null && b.awoken) { call(b, "OnDestroy"); }
				c.destroyed = true;
			}
			StopCoroutines(go);
			go.destroyed = true;
			objects.Remove(go);
			foreach (var child in go.transform.children.ToArray()) { destroyTree(child.gameObject); }
		}
	}
}

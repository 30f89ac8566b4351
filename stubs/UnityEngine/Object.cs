// Stand-in for the Unity engine's object model: objects, game objects, components, behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return isNull(a) ? isNull(b) : !isNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return isNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, null, null, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation, null); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (!isNull(obj)) { Engine.QueueDestroy(obj, Time.time + t); }
		}
		public static void DontDestroyOnLoad(Object target) {
			// Unity applies DontDestroyOnLoad only to root game objects and components on them,
			// and warns otherwise, while this stub flags the root of whatever object it is given.
			GameObject go = target as GameObject ?? (target as Component).gameObject;
			go.transform.root.gameObject.dontDestroy = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, live, dontDestroy;
		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register) {
			this.name = name;
			transform = new Transform();
			transform.attach(this);
			components.Add(transform);
			if (register) { Engine.Register(this); live = true; }
		}

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return live && activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (activeFlag == value) { return; }
			activeFlag = value;
			Engine.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.attach(this);
			components.Add(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.m_Type0) == null) { AddComponent(req.m_Type0); }
			}
			if (activeInHierarchy) { Engine.Activate(c); }
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (var c in components) { if (type.IsInstanceOfType(c) && !c.destroyed) { return c; } }
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (var c in components) { if (c is T && !c.destroyed) { list.Add((T)(object)c); } }
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void collect<T>(GameObject go, bool includeInactive, List<T> list) {
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) { return; }
			list.AddRange(go.GetComponents<T>());
			foreach (var child in go.transform.children.ToArray()) { collect(child.gameObject, includeInactive, list); }
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject owner;
		internal void attach(GameObject go) { owner = go; }
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool enabledFlag = true;
		[NonSerialized] internal bool awoken, started, onEnableDone;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) { return; }
				enabledFlag = value;
				if (awoken && gameObject.activeInHierarchy) { Engine.SetEnabledState(this, value); }
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
		internal void copyEnabled(Behaviour original) { enabledFlag = original.enabledFlag; }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.stopped = true; } }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal bool stopped, done;
		internal int lastFrame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// In Unity, progress climbs from 0 while a scene loads and holds at 0.9 until activation;
		/// this stub reports 0.9 at once, then 1 when done.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
		public bool allowSceneActivation = true;
		internal int sceneIndex;
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	/// <summary>
	/// Unity's RequireComponent also has constructors taking two or three types, stored in further
	/// fields; this stub takes one type only, so AddComponent checks one requirement per attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// Header, TextArea and AddComponentMenu drop their arguments in this stub, whereas Unity's
	/// keep them (header, line counts, menu path) for the editor's display.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	// Copies a hierarchy as the engine's Instantiate does: new components, serialized fields
	// copied, references into the copied hierarchy pointed at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent) {
			var go = original as GameObject ?? (original as Component)?.gameObject;
			// Unity's Instantiate clones any engine object, such as a material or a
			// ScriptableObject, but this stub only clones game objects and components and throws
			// ArgumentException for anything else.
			if (go == null) { throw new ArgumentException("Instantiate: cannot clone " + original); }
			var map = new Dictionary<Object, Object>();
			var rootCopy = copyObjects(go, map);
			rootCopy.name = go.name + "(Clone)";
			foreach (var kv in map) {
				if (kv.Key is Component && !(kv.Key is Transform)) { copyFields(kv.Key, kv.Value, map); }
			}
			var t = rootCopy.transform;
			t.SetParent(parent, false);
			if (parent == null) {
				t.localPosition = position ?? go.transform.position;
				t.localRotation = rotation ?? go.transform.rotation;
			} else if (position.HasValue) {
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			Engine.Register(rootCopy);
			Engine.RefreshActive(rootCopy);
			return map[original];
		}

		static GameObject copyObjects(GameObject go, Dictionary<Object, Object> map) {
			var copy = new GameObject(go.name, false);
			copy.activeFlag = go.activeFlag;
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			if (go.transform is RectTransform) { ((RectTransform)copy.transform).anchoredPosition = ((RectTransform)go.transform).anchoredPosition; }
			foreach (var c in go.components) {
				if (c is Transform || c.destroyed) { continue; }
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.attach(copy);
				copy.components.Add(cc);
				map[c] = cc;
				if (c is Behaviour) { ((Behaviour)cc).copyEnabled((Behaviour)c); }
			}
			foreach (var child in go.transform.children) {
				if (child.gameObject.destroyed) { continue; }
				var childCopy = copyObjects(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		// Serialized strings, arrays and lists are never null once the engine has loaded an object.
		internal static void Normalize(Component c) {
			for (var type = c.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType) {
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(c) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) { continue; }
					if (f.FieldType == typeof(string)) { f.SetValue(c, string.Empty); }
					else if (f.FieldType.IsArray) { f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0)); }
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(f.FieldType)); }
				}
			}
		}

		static void copyFields(object from, object to, Dictionary<Object, Object> map) {
			for (var type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object); type = type.BaseType) {
				bool engineType = type.Assembly == typeof(Object).Assembly;
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly) { continue; }
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { continue; }
					object value;
					if (copyValue(f.GetValue(from), f.FieldType, map, engineType, out value)) { f.SetValue(to, value); }
				}
			}
		}

		static bool copyValue(object v, Type type, Dictionary<Object, Object> map, bool engineType, out object result) {
			result = v;
			if (v == null || type.IsPrimitive || type.IsEnum || type == typeof(string)) { return true; }
			if (v is Object) {
				Object mapped;
				if (map.TryGetValue((Object)v, out mapped)) { result = mapped; }
				return true;
			}
			if (type.IsArray) {
				var arr = (Array)v;
				var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) {
					object e;
					if (copyValue(arr.GetValue(i), type.GetElementType(), map, engineType, out e)) { copy.SetValue(e, i); }
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v) {
					object e;
					copyValue(item, type.GetGenericArguments()[0], map, engineType, out e);
					list.Add(e);
				}
				result = list;
				return true;
			}
			if (type.IsValueType) { return true; }
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)) {
				var copy = Activator.CreateInstance(type, true);
				copyFields(v, copy, map);
				result = copy;
				return true;
			}
			// Engine-internal references (materials, events, clips) are shared as assets are.
			return engineType;
		}
	}
}

// Stand-in for the engine's scene graph (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Objects made with new GameObject or Instantiate live in one scene
// that the frame loop in Engine.cs runs; prefabs read by Resources stay out of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name = string.Empty;

		// A destroyed object compares equal to null and tests false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull == bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original)
		{
			return GameObject.Clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = (GameObject)Instantiate(original);
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}

		public static T[] FindObjectsOfType<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects)
				foreach (Component c in go.components)
					if (c is T) found.Add(c as T);
			return found.ToArray();
		}

		/// <summary>No level is loaded here, so there is nothing to keep the object through.</summary>
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>Destroys a game object with its children, at once.</summary>
		public static void Destroy(Object obj)
		{
			if (!obj) return;
			GameObject go = (GameObject)obj;
			go.transform.SetParent(null);
			go.DestroyTree();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			transform = new Transform();
			Attach(transform);
			if (inScene) Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) { active = value; }

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (inScene && c is Behaviour) Engine.behaviours.Add((Behaviour)c);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T) return c as T;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) where T : class
		{
			foreach (Component c in components)
				if (c is T) found.Add(c as T);
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(found);
		}

		/// <summary>Calls the named method, private ones too, on every component that has it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray()) {
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m == null) continue;
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal void DestroyTree()
		{
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
		}

		/// <summary>
		/// Copies a whole hierarchy: names, tags, active flags, local transforms and components
		/// with their public fields. A field that points inside the copied hierarchy is pointed at
		/// the copy; anything else keeps its reference.
		/// </summary>
		internal static GameObject Clone(GameObject source)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyTree(source, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) {
				foreach (FieldInfo f in p.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
					if (f.IsInitOnly || !IsCopied(f.FieldType)) continue;
					object value = f.GetValue(p.Key);
					Object target;
					if (value is Object && map.TryGetValue((Object)value, out target)) value = target;
					f.SetValue(p.Value, value);
				}
			}
			return copy;
		}

		// Like the engine's serializer: plain values and object references are copied, other
		// reference types are left to the new component's own initialisers.
		static bool IsCopied(Type t)
		{
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParent(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localEulerAngles = source.transform.localEulerAngles;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component n = copy.AddComponent(c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, copy.transform, map, pairs);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine to its first yield; the frame loop resumes it at the end of each frame.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) Engine.routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
		}
	}
}

// Stand-in for UnityEngine: Object (fake null, destroy, instantiate by deep clone, find) and GameObject (active state, tags, components, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool engineDead;
		string mName;

		public string name
		{
			get => this is Component c && (object)c.engineOwner != null ? c.engineOwner.mName : mName;
			set
			{
				if (this is Component c && (object)c.engineOwner != null)
				{
					c.engineOwner.mName = value;
				}
				else
				{
					mName = value;
				}
			}
		}

		// Unity's fake null: a destroyed object equals null.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.engineDead;
			bool yNull = (object)y == null || y.engineDead;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => exists != null;

		public override string ToString() => engineDead ? "null" : name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Host.QueueDestroy(obj);

		public static void DestroyObject(Object obj) => Host.QueueDestroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.engineOwner;
			// As in Unity, only a root object is kept (a child, e.g. a toast under the Canvas, goes with its scene).
			if ((object)go != null && (object)go.transform.engineParent == null)
			{
				go.engineKeep = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type) => Host.Live(type).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => Host.Live(typeof(T)).Cast<T>().ToArray();

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, default);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position, rotation);

		// Deep clone of the object's hierarchy with its components; fields are copied and references into the
		// copied hierarchy are remapped to the copies. Awake runs on the copy.
		static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.engineOwner;
			if ((object)source == null)
			{
				// The copy keeps the original's name here; Unity names any instantiated object
				// with "(Clone)" appended.
				return (T)sCopy.Invoke(original, null);
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> copies = new List<Component>();
			GameObject copy = CopyTree(source, null, map, copies);
			copy.name = source.name + "(Clone)";
			foreach (Component c in copies)
			{
				for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				{
					foreach (FieldInfo f in Fields(t))
					{
						object v = f.GetValue(c);
						object nv = CloneValue(v, map);
						if (!ReferenceEquals(v, nv))
						{
							f.SetValue(c, nv);
						}
					}
				}
			}
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			Host.Adopt(copy);
			return (T)map[original];
		}

		static readonly MethodInfo sCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type t)
		{
			if (!sFields.TryGetValue(t, out FieldInfo[] fields))
			{
				sFields[t] = fields = t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			return fields;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> copies)
		{
			GameObject go = new GameObject { tag = source.tag, layer = source.layer, engineActive = source.engineActive };
			go.name = source.name;
			map[source] = go;
			foreach (Component c in source.engineComponents)
			{
				// Every field is copied here, serialized or not; Unity's Instantiate copies only
				// serialized fields.
				Component k = (Component)sCopy.Invoke(c, null);
				k.engineOwner = go;
				if (k is MonoBehaviour mb)
				{
					mb.engineAwoken = mb.engineStarted = mb.engineOnEnabled = false;
				}
				if (k is Transform t)
				{
					t.engineParent = parent;
					t.engineChildren = new List<Transform>();
					parent?.engineChildren.Add(t);
				}
				go.engineComponents.Add(k);
				map[c] = k;
				copies.Add(k);
			}
			foreach (Transform child in source.transform.engineChildren)
			{
				CopyTree(child.gameObject, go.transform, map, copies);
			}
			return go;
		}

		// Objects of the copied hierarchy map to their copies; lists, arrays, events and serializable values
		// are copied; delegates bound to copied objects are rebound; everything else is shared.
		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType)
			{
				return v;
			}
			if (map.TryGetValue(v, out object done))
			{
				return done;
			}
			if (v is Object)
			{
				return v;
			}
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate x in d.GetInvocationList())
				{
					r = Delegate.Combine(r, x.Target is Object o && map.TryGetValue(o, out object nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
				}
				return r;
			}
			Type t = v.GetType();
			if (v is Array a)
			{
				Array b = (Array)a.Clone();
				map[v] = b;
				for (int i = 0; i < b.Length; i++)
				{
					b.SetValue(CloneValue(a.GetValue(i), map), i);
				}
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (object e in (IList)v)
				{
					l.Add(CloneValue(e, map));
				}
				return l;
			}
			string ns = t.Namespace ?? "";
			if (ns.StartsWith("UnityEngine") || (t.IsDefined(typeof(SerializableAttribute), false) && !ns.StartsWith("System")))
			{
				object c = sCopy.Invoke(v, null);
				map[v] = c;
				for (Type s = t; s != null && s != typeof(object); s = s.BaseType)
				{
					foreach (FieldInfo f in Fields(s))
					{
						f.SetValue(c, CloneValue(f.GetValue(v), map));
					}
				}
				return c;
			}
			return v;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> engineComponents = new List<Component>();
		internal bool engineActive = true;
		internal bool engineKeep;
		internal bool enginePrefab;

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Host.Register(this);
		}

		// A bare object: no transform yet, not in the scene.
		internal GameObject()
		{
		}

		internal void Attach(Component c)
		{
			c.engineOwner = this;
			engineComponents.Add(c);
		}

		/// <summary>
		/// Any string is accepted here; Unity throws a UnityException for a tag that is not
		/// defined, both when setting it and when searching by it.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform => (Transform)engineComponents[0];
		public bool activeSelf => engineActive;
		public bool activeInHierarchy => engineActive && ((object)transform.engineParent == null || transform.engineParent.engineOwner.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == engineActive)
			{
				return;
			}
			bool was = activeInHierarchy;
			engineActive = value;
			if (!was && activeInHierarchy)
			{
				Host.Wake(this, true);
			}
			else if (was && !value)
			{
				Host.Sleep(this);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		// A Transform subclass (RectTransform) replaces the transform, keeping its place in the hierarchy.
		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType);
			if (c is Transform t)
			{
				Transform old = transform;
				t.engineOwner = this;
				t.CopyFrom(old);
				engineComponents[0] = t;
				old.engineDead = true;
				return t;
			}
			Attach(c);
			Host.WakeComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in engineComponents)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default;
		}

		public T[] GetComponents<T>() => engineComponents.OfType<T>().ToArray();

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
			{
				return default;
			}
			T found = GetComponent<T>();
			if (found != null)
			{
				return found;
			}
			foreach (Transform child in transform.engineChildren)
			{
				found = child.engineOwner.GetComponentInChildren<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default;
		}

		public static GameObject Find(string name) => Host.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public static GameObject FindGameObjectWithTag(string tag) => Host.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

		// Note: BroadcastMessage("X", 0) binds here (0 converts to the enum), so X gets no argument.
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		// Every MonoBehaviour of this object and its active descendants; a null parameter means no argument.
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = false;
			if (!activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in engineComponents.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.engineDead)
				{
					received |= Host.Send(mb, methodName, parameter);
				}
			}
			foreach (Transform child in transform.engineChildren.ToArray())
			{
				received |= child.engineOwner.Broadcast(methodName, parameter);
			}
			return received;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

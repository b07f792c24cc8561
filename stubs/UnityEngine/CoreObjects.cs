// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;
		private static int nextId;
		private readonly int instanceId = ++nextId;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return instanceId; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }

		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false); }

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Engine.Clone(original, parent, instantiateInWorldSpace); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Engine.Clone(original, null, false);
			Transform t = Engine.TransformOf(clone);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }

		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

		/// <summary>
		/// The object is looked up on its root, so a child object makes its whole hierarchy
		/// persistent, whereas Unity's DontDestroyOnLoad only works on root objects and warns for a
		/// child.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			Transform t = Engine.TransformOf(obj);
			if (t != null)
			{
				t.root.gameObject.persistent = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.AllObjects<T>().Where(o => Engine.GameObjectOf(o) == null || Engine.GameObjectOf(o).activeInHierarchy).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent;
		internal bool activeSelfOnClone;
		private bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Engine.Register(this);
			AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (Type t in types.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool rect)
		{
			this.name = name;
			Engine.Register(this);
			AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return active && !destroyed && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			c.name = name;
			components.Add(c);
			Engine.Register(c);
			foreach (RequireComponent req in c.GetType().GetCustomAttributes<RequireComponent>(true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
				{
					if (t != null && GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			if (activeInHierarchy)
			{
				Engine.Awaken(c);
			}
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			Collect(transform, includeInactive, result);
			return result.ToArray();
		}

		private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
			{
				return;
			}
			result.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children)
			{
				Collect(child, includeInactive, result);
			}
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				Engine.Send(c, methodName, value == null ? null : new[] { value });
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.AllObjects<GameObject>().Where(g => g.transform.parent == null && g.name == parts[0]))
				{
					Transform found = root.transform.Find(parts[1]);
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
				return null;
			}
			return Engine.AllObjects<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
		/// Unity, which throws when the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllObjects<GameObject>().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) { go.name = value; } else { base.name = value; } } }

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag(string t) { return go.tag == t; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (awoken && go.activeInHierarchy)
				{
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal void SetEnabledSilently(bool value) { isEnabled = value; }

		public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// No check is made that the GameObject is active, unlike Unity, which logs an error and
		/// starts no coroutine when the object is inactive; the first step runs at once in both.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.MoveNext();
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { coroutines.Where(c => c.Routine == routine).ToList().ForEach(c => c.Stop()); }

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}

		public void StopAllCoroutines() { coroutines.ToList().ForEach(c => c.Stop()); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = typeof(T).Name;
			Engine.Send(o, "Awake");
			Engine.Send(o, "OnEnable");
			return o;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		/// <summary>
		/// Only world position and rotation are kept when worldPositionStays is true; localScale is
		/// left as it is, whereas Unity also adjusts it so that the world scale stays the same.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = go.activeInHierarchy;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			Engine.ActiveChanged(go, wasActive);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public void SetAsLastSibling() { MoveSibling(int.MaxValue); }

		/// <summary>
		/// For an object without a parent this does nothing, whereas Unity reorders it among the
		/// scene's root objects.
		/// </summary>
		private void MoveSibling(int index)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		private static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		private static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Mul(localScale, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(dir);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Only pivot and sizeDelta are used, so anchors play no part, whereas Unity also takes the
		/// anchors and the parent's size into account.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}

	public enum Space { World = 0, Self = 1 }
}

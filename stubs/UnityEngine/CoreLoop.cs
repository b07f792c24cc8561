// Stand-in for the Unity player loop: messages, coroutines, Time, scenes, and the Host entry that drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's side of the engine: what Unity itself does around the game's scripts.
	public static class Host
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();

		// Registers what a scene holds: the builder creates the scene's objects when the scene loads.
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
			if (!sceneOrder.Contains(name))
			{
				sceneOrder.Add(name);
			}
		}

		// Loads a scene as the engine does at start.
		public static void LoadScene(string name) { Engine.LoadScene(name, false); }

		public static void Run(int frames, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++)
			{
				Step(dt);
			}
		}

		// Runs frames until the condition holds; false if it did not within maxFrames.
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float dt = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Step(dt);
			}
			return condition();
		}

		public static void Step(float dt) { Engine.Step(dt); }

		// Draws the scene view's gizmos as the editor does: OnDrawGizmos on every live component.
		public static void DrawGizmos()
		{
			Gizmos.drawnSpheres.Clear();
			Engine.Broadcast("OnDrawGizmos");
		}

		// Quits the application: OnApplicationQuit, then PlayerPrefs are saved and, as the program ends, dropped from memory.
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			PlayerPrefs.Reload();
		}

		// Ends the run: every object is destroyed, the clock, input and scenes start again. PlayerPrefs stay.
		public static void Reset()
		{
			foreach (GameObject g in Engine.AllObjects<GameObject>().Where(g => g.transform.parent == null).ToList())
			{
				Engine.Destroy(g, true);
			}
			Engine.objects.Clear();
			Engine.pendingLoads.Clear();
			Engine.inFrame = false;
			scenes.Clear();
			sceneOrder.Clear();
			OpenedUrls.Clear();
			Time.Reset();
			Input.Reset();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// Any dt is taken as given. Unity instead caps deltaTime at Time.maximumDeltaTime,
			// which is a third of a second by default, so a long frame never advances time by more
			// than that.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// An engine job that is done by the time it is handed back; as a yield it waits one frame.
	public class AsyncOperation : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private readonly MonoBehaviour owner;
		internal readonly IEnumerator Routine;
		private object waitingOn;
		private float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			Routine = routine;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		// Whether this coroutine may go on in the given phase of the frame.
		internal bool Ready(string phase)
		{
			object w = waitingOn;
			if (w is WaitForEndOfFrame)
			{
				return phase == "EndOfFrame";
			}
			if (w is WaitForFixedUpdate)
			{
				return phase == "Fixed";
			}
			if (phase != "Update")
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= resumeAt;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)w).keepWaiting;
			}
			return true;
		}

		internal void MoveNext()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				waitingOn = top.Current;
				if (waitingOn is IEnumerator && !(waitingOn is CustomYieldInstruction))
				{
					stack.Push((IEnumerator)waitingOn);
					continue;
				}
				if (waitingOn is WaitForSeconds)
				{
					resumeAt = Time.time + ((WaitForSeconds)waitingOn).seconds;
				}
				return;
			}
			if (!done)
			{
				Stop();
			}
		}
	}

	internal static class Engine
	{
		internal static readonly List<Object> objects = new List<Object>();
		internal static readonly List<string> pendingLoads = new List<string>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool inFrame;

		internal static void Register(Object o) { objects.Add(o); }

		internal static IEnumerable<T> AllObjects<T>() where T : class
		{
			return objects.Where(o => !o.destroyed).OfType<T>().ToList();
		}

		internal static GameObject GameObjectOf(Object o)
		{
			return o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null;
		}

		internal static Transform TransformOf(Object o)
		{
			GameObject g = GameObjectOf(o);
			return g == null ? null : g.transform;
		}

		// Finds a message as Unity does: by name on the most derived class that declares it, private ones too.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
			{
				return m;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
				if (m != null)
				{
					break;
				}
			}
			methods[key] = m;
			return m;
		}

		internal static object Send(Object target, string message, object[] args = null)
		{
			MethodInfo m = FindMethod(target.GetType(), message, args == null ? 0 : args.Length);
			if (m == null)
			{
				return null;
			}
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour)
				{
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
				}
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Broadcast(string message, object[] args = null)
		{
			foreach (Component c in AllObjects<Component>())
			{
				if (Live(c))
				{
					Send(c, message, args);
				}
			}
		}

		private static bool Live(Component c)
		{
			return !c.destroyed && c.awoken && c.go.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled);
		}

		internal static void Awaken(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			if (!c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled))
			{
				Send(c, "OnEnable");
			}
		}

		// Sends Awake/OnEnable or OnDisable through a hierarchy whose active state may have changed.
		internal static void ActiveChanged(GameObject g, bool wasActive)
		{
			bool now = g.activeInHierarchy;
			if (now == wasActive)
			{
				return;
			}
			foreach (Component c in g.components.ToList())
			{
				if (now)
				{
					Awaken(c);
				}
				else if (c.awoken)
				{
					if (!(c is Behaviour) || ((Behaviour)c).enabled)
					{
						Send(c, "OnDisable");
					}
					if (c is MonoBehaviour)
					{
						((MonoBehaviour)c).StopAllCoroutines();
					}
				}
			}
			foreach (Transform child in g.transform.children.ToList())
			{
				if (child.go.activeSelf)
				{
					ActiveChanged(child.go, wasActive);
				}
			}
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
			{
				return;
			}
			if (!immediate && inFrame)
			{
				pendingDestroy.Add(obj);
				return;
			}
			GameObject g = obj as GameObject;
			if (g != null)
			{
				if (g.activeInHierarchy)
				{
					g.SetActive(false);
				}
				foreach (Transform child in g.transform.children.ToList())
				{
					Destroy(child.go, true);
				}
				foreach (Component c in g.components.ToList())
				{
					DestroyComponent(c);
				}
				if (g.transform.parent != null)
				{
					g.transform.parent.children.Remove(g.transform);
				}
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				if (Live(c))
				{
					Send(c, "OnDisable");
				}
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else
			{
				Send(obj, "OnDestroy");
			}
			obj.destroyed = true;
			objects.Remove(obj);
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour)
			{
				((MonoBehaviour)c).StopAllCoroutines();
			}
			if (c.awoken)
			{
				Send(c, "OnDestroy");
			}
			c.destroyed = true;
			objects.Remove(c);
		}

		internal static void LoadScene(string name, bool additive)
		{
			if (inFrame)
			{
				pendingLoads.Add((additive ? "+" : "") + name);
				return;
			}
			if (!additive)
			{
				foreach (GameObject g in AllObjects<GameObject>().Where(g => g.transform.parent == null && !g.persistent).ToList())
				{
					Destroy(g, true);
				}
			}
			Action build;
			if (!Host.scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			build();
			Broadcast("OnLevelWasLoaded", new object[] { Host.sceneOrder.IndexOf(name) });
		}

		internal static void Step(float dt)
		{
			foreach (string load in pendingLoads.ToList())
			{
				pendingLoads.Remove(load);
				LoadScene(load.TrimStart('+'), load.StartsWith("+"));
			}
			Time.Advance(dt);
			inFrame = true;
			StartNew();
			List<Component> all = AllObjects<Component>().ToList();
			// FixedUpdate runs exactly once per frame here, whatever dt is. Unity runs it zero or
			// more times per frame on its fixed timestep, 0.02 s by default. At dt = 1/60 s that
			// means some Unity frames have no FixedUpdate at all.
			Phase(all, "FixedUpdate", "Fixed");
			Phase(all, "Update", "Update");
			StartNew();
			Phase(all, "LateUpdate", null);
			// The cameras render: the scripts on their objects hear OnPreCull, then OnPreRender.
			List<Component> onCameras = all.Where(c => c.started && Live(c) && c.GetComponent<Camera>() != null).ToList();
			// Only these two camera messages are sent. OnPostRender, OnRenderImage and
			// OnRenderObject, which Unity sends once a camera has rendered, never arrive here.
			foreach (string m in new[] { "OnPreCull", "OnPreRender" })
			{
				foreach (Component c in onCameras)
				{
					Send(c, m);
				}
			}
			// OnGUI is sent once per frame here. Unity sends it once per GUI event, with a layout
			// pass, a repaint and any input events, so usually several times a frame.
			Phase(all, "OnGUI", null);
			Phase(all, null, "EndOfFrame");
			inFrame = false;
			Input.EndFrame();
			foreach (Object o in pendingDestroy.ToList())
			{
				Destroy(o, true);
			}
			pendingDestroy.Clear();
		}

		// Start for every live component not started yet, those that the starts add too, in this frame.
		private static void StartNew()
		{
			List<Component> fresh;
			while ((fresh = AllObjects<Component>().Where(c => !c.started && Live(c)).ToList()).Count > 0)
			{
				foreach (Component c in fresh.Where(c => !c.started && Live(c)))
				{
					c.started = true;
					Send(c, "Start");
				}
			}
		}

		private static void Phase(List<Component> all, string message, string coroutinePhase)
		{
			if (message != null)
			{
				foreach (Component c in all)
				{
					if (c.started && Live(c))
					{
						if (message == "OnGUI")
						{
							GUI.ResetState();
						}
						Send(c, message);
					}
				}
			}
			if (coroutinePhase == null)
			{
				return;
			}
			foreach (MonoBehaviour mb in AllObjects<MonoBehaviour>())
			{
				foreach (Coroutine co in mb.coroutines.ToList())
				{
					if (!co.done && co.Ready(coroutinePhase))
					{
						co.MoveNext();
					}
				}
			}
		}

		// Copies an object as Instantiate does: the hierarchy, its components and their serialized fields,
		// with references inside the copied hierarchy pointing at the copies.
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			GameObject source = GameObjectOf(original);
			if (source == null)
			{
				// A plain Object is copied shallowly and gets no Awake. Its arrays, lists and
				// referenced objects stay shared with the original. Unity's Instantiate copies
				// serialized fields as new instances and sends Awake to the copy.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				Register(copy);
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyHierarchy(source, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			root.transform.SetParent(parent, worldPositionStays);
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && (!(p.Key is Transform) || p.Key is RectTransform)).ToList())
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			AwakenTree(root);
			return map[original];
		}

		private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name, source.transform is RectTransform);
			g.tag = source.tag;
			g.layer = source.layer;
			g.SetActive(false);
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.components.Add(copy);
				Register(copy);
				map[c] = copy;
				if (c is Behaviour)
				{
					((Behaviour)copy).SetEnabledSilently(((Behaviour)c).enabled);
				}
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyHierarchy(child.go, map);
				childCopy.transform.SetParent(g.transform, false);
			}
			Transform t = g.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			g.activeSelfOnClone = source.activeSelf;
			return g;
		}

		private static void AwakenTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToList())
			{
				AwakenTree(child.go);
			}
			g.SetActive(g.activeSelfOnClone);
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Public fields marked NonSerialized, and readonly fields, are copied too.
					// Unity does not serialize them, so in its copy they keep what the constructor
					// and field initializers set.
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Namespace == "UnityEngine" || t.Namespace == "UnityEngine.UI")
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map));
					}
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++)
				{
					a.SetValue(CopyValue(a.GetValue(i), map), i);
				}
				return a;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !("" + value.GetType().Namespace).StartsWith("System"))
			{
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map);
				return copy;
			}
			// Anything else is shared with the original by reference, such as a dictionary or an
			// instance of a class without Serializable. Unity does not serialize such fields, so
			// its copy gets them fresh from the field initializers.
			return value;
		}
	}
}

// Stand-in for the LeanTween tweening plug-in (LeanTween, LTDescr, LTEvent, LeanTweenType).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInOutQuad,
	easeInCirc,
	easeOutBounce,
	punch,
	easeShake,
	once,
	clamp,
	pingPong
}

public class LTEvent
{
}

// One running tween; the setters configure it and return it for chaining.
public class LTDescr
{
	internal enum Kind { Move, Scale, RotateZ, RotateAround, Alpha, Value, Call }

	// LeanTween's punch and shake curves: keys (time, value) with flat tangents.
	private static readonly float[] punchKeys = { 0f, 0f, 0.112586f, 0.9976035f, 0.3120486f, -0.1720615f, 0.4316337f, 0.07030682f, 0.5524869f, -0.03141804f, 0.6549395f, 0.003909959f, 0.770987f, -0.009817753f, 0.8838775f, 0.001939224f, 1f, 0f };
	private static readonly float[] shakeKeys = { 0f, 0f, 0.25f, 1f, 0.75f, -1f, 1f, 0f };

	internal Kind kind;
	internal GameObject target;
	internal Transform trans;
	internal Graphic graphic;
	internal bool local;
	internal int comp = -1; // -1 moves the whole position, 0 only x, 1 only y
	internal Vector3 from, to, axis;
	internal float time;
	internal Action<float> onUpdate;
	internal bool cancelled, finished;
	private Quaternion origRotation;
	private float passed, delay, direction = 1f;
	private bool started;
	private int loopCount;
	private LeanTweenType ease = LeanTweenType.linear, loopType = LeanTweenType.once;
	private Action<object> onComplete;
	private object onCompleteParam;

	// go is null for a plain delayed call; a scalar target goes in to.x.
	internal LTDescr(GameObject go, Kind kind, Vector3 to, float time)
	{
		target = go;
		trans = go == null ? null : go.transform;
		this.kind = kind;
		this.to = to;
		this.time = time;
	}

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { return setOnComplete(onComplete == null ? null : _ => onComplete()); }
	public LTDescr setOnComplete(Action<object> onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnCompleteParam(object param) { onCompleteParam = param; return this; }
	public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }

	// Each ping-pong loop is there and back, so it counts two legs.
	public LTDescr setLoopPingPong(int loops)
	{
		loopType = LeanTweenType.pingPong;
		loopCount = loops == -1 ? -1 : loops * 2;
		return this;
	}

	// -1 repeats for ever; a tween that was not looping starts again from the beginning each time.
	public LTDescr setRepeat(int repeat)
	{
		loopCount = repeat;
		if ((repeat > 1 || repeat < 0) && loopType == LeanTweenType.once)
		{
			loopType = LeanTweenType.clamp;
		}
		return this;
	}

	internal LTDescr Fade(Graphic graphic) { this.graphic = graphic; return this; }

	// Advances by dt seconds; false once the tween has ended (finished) or its object is gone.
	internal bool Step(float dt)
	{
		if (target is not null && target == null)
		{
			return false;
		}
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return true;
			}
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			Begin();
		}
		passed += dt * direction;
		bool legEnd = direction > 0f ? passed >= time : passed <= 0f;
		passed = Math.Clamp(passed, 0f, time);
		Apply(Evaluate(time > 0f ? passed / time : (direction > 0f ? 1f : 0f)));
		if (!legEnd)
		{
			return true;
		}
		if (loopType == LeanTweenType.once || loopCount == 1)
		{
			finished = true;
			return false;
		}
		if (loopCount > 1)
		{
			loopCount--;
		}
		if (loopType == LeanTweenType.pingPong)
		{
			direction = -direction;
		}
		else
		{
			passed = 0f;
		}
		return true;
	}

	internal void Complete() { onComplete?.Invoke(onCompleteParam); }

	// The start values are read when the tween starts, after its delay, as LeanTween does.
	private void Begin()
	{
		switch (kind)
		{
			case Kind.Move:
				Vector3 p = local ? trans.localPosition : trans.position;
				from = comp < 0 ? p : new Vector3(comp == 0 ? p.x : p.y, 0f, 0f);
				break;
			case Kind.Scale:
				from = trans.localScale;
				break;
			case Kind.RotateZ:
				// Turns the short way round to the wanted angle.
				from.x = trans.eulerAngles.z;
				to.x = from.x + ((to.x - from.x) % 360f + 540f) % 360f - 180f;
				break;
			case Kind.RotateAround:
				origRotation = trans.rotation;
				from = Vector3.zero;
				break;
			case Kind.Alpha:
				from.x = graphic.color.a;
				break;
		}
	}

	private Vector3 Evaluate(float t)
	{
		// Punch and shake add to the start value and come back to it; to is the amount.
		if (ease == LeanTweenType.punch || ease == LeanTweenType.easeShake)
		{
			return from + to * Curve(ease == LeanTweenType.punch ? punchKeys : shakeKeys, t);
		}
		return from + (to - from) * Ease(t);
	}

	private float Ease(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad:
				return t * (2f - t);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCirc:
				return 1f - MathF.Sqrt(1f - t * t);
			case LeanTweenType.easeOutBounce:
				// Penner's four parabolas: k is each bounce's middle (in 1/2.75 units), h its top.
				float k = t < 1f / 2.75f ? 0f : t < 2f / 2.75f ? 1.5f : t < 2.5f / 2.75f ? 2.25f : 2.625f;
				float h = k == 0f ? 0f : k == 1.5f ? 0.75f : k == 2.25f ? 0.9375f : 0.984375f;
				t -= k / 2.75f;
				return 7.5625f * t * t + h;
			default:
				return t;
		}
	}

	// Keys with flat tangents, as an AnimationCurve built from plain Keyframes evaluates them.
	private static float Curve(float[] keys, float t)
	{
		for (int i = 2; i < keys.Length; i += 2)
		{
			if (t <= keys[i])
			{
				float s = (t - keys[i - 2]) / (keys[i] - keys[i - 2]);
				return keys[i - 1] + (keys[i + 1] - keys[i - 1]) * s * s * (3f - 2f * s);
			}
		}
		return keys[keys.Length - 1];
	}

	private void Apply(Vector3 v)
	{
		switch (kind)
		{
			case Kind.Move:
				Vector3 p = local ? trans.localPosition : trans.position;
				p = comp < 0 ? v : comp == 0 ? new Vector3(v.x, p.y, p.z) : new Vector3(p.x, v.x, p.z);
				if (local)
				{
					trans.localPosition = p;
				}
				else
				{
					trans.position = p;
				}
				break;
			case Kind.Scale:
				trans.localScale = v;
				break;
			case Kind.RotateZ:
				Vector3 e = trans.eulerAngles;
				trans.eulerAngles = new Vector3(e.x, e.y, v.x);
				break;
			case Kind.RotateAround:
				trans.rotation = Quaternion.AngleAxis(v.x, axis) * origRotation;
				break;
			case Kind.Alpha:
				Color c = graphic.color;
				graphic.color = new Color(c.r, c.g, c.b, v.x);
				break;
			case Kind.Value:
				onUpdate(v.x);
				break;
		}
	}
}

// The tween calls; the component itself is the hidden runner that advances all tweens each frame.
public class LeanTween : MonoBehaviour
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static readonly List<(int id, GameObject caller, Action<LTEvent> callback)> listeners = new List<(int, GameObject, Action<LTEvent>)>();
	private static LeanTween runner;

	private void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.cancelled || t.Step(dt))
			{
				continue;
			}
			tweens.Remove(t);
			if (t.finished)
			{
				t.Complete();
			}
		}
	}

	// The runner object is made on the first tween, and again if it was destroyed with its world.
	private static LTDescr Add(LTDescr d)
	{
		if (runner == null)
		{
			tweens.Clear();
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTween>();
		}
		tweens.Add(d);
		return d;
	}

	private static LTDescr Tween(GameObject go, LTDescr.Kind kind, float to, float time) { return Add(new LTDescr(go, kind, new Vector3(to, 0f, 0f), time)); }

	public static LTDescr move(GameObject go, Vector3 to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, to, time)); }
	public static LTDescr moveX(GameObject go, float to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, new Vector3(to, 0f, 0f), time) { comp = 0 }); }
	public static LTDescr moveY(GameObject go, float to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, new Vector3(to, 0f, 0f), time) { comp = 1 }); }
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, to, time) { local = true }); }
	public static LTDescr moveLocalX(GameObject go, float to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, new Vector3(to, 0f, 0f), time) { local = true, comp = 0 }); }
	public static LTDescr moveLocalY(GameObject go, float to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Move, new Vector3(to, 0f, 0f), time) { local = true, comp = 1 }); }
	public static LTDescr scale(GameObject go, Vector3 to, float time) { return Add(new LTDescr(go, LTDescr.Kind.Scale, to, time)); }
	public static LTDescr rotateZ(GameObject go, float to, float time) { return Tween(go, LTDescr.Kind.RotateZ, to, time); }
	public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return Tween(rectTrans.gameObject, LTDescr.Kind.Alpha, to, time).Fade(rectTrans.GetComponent<Graphic>()); }
	public static LTDescr textAlpha(RectTransform rectTrans, float to, float time) { return Tween(rectTrans.gameObject, LTDescr.Kind.Alpha, to, time).Fade(rectTrans.GetComponent<Text>()); }
	public static LTDescr delayedCall(float delayTime, Action callback) { return Tween(null, LTDescr.Kind.Call, 0f, delayTime).setOnComplete(callback); }
	public static LTDescr delayedCall(GameObject go, float delayTime, Action callback) { return Tween(go, LTDescr.Kind.Call, 0f, delayTime).setOnComplete(callback); }

	// Turns by add degrees about the world axis through the object's own position.
	public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time)
	{
		return Add(new LTDescr(go, LTDescr.Kind.RotateAround, new Vector3(add, 0f, 0f), time) { axis = axis });
	}

	public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(new LTDescr(go, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time) { from = new Vector3(from, 0f, 0f), onUpdate = callOnUpdate });
	}

	// Stops the object's tweens where they are, without their completion calls.
	public static void cancel(GameObject go)
	{
		tweens.RemoveAll(t => t.cancelled = t.target is not null && ReferenceEquals(t.target, go));
	}

	public static void addListener(GameObject caller, int eventId, Action<LTEvent> callback)
	{
		if (listeners.FindIndex(l => l.id == eventId && ReferenceEquals(l.caller, caller) && Equals(l.callback, callback)) < 0)
		{
			listeners.Add((eventId, caller, callback));
		}
	}

	public static bool removeListener(GameObject caller, int eventId, Action<LTEvent> callback)
	{
		return listeners.RemoveAll(l => l.id == eventId && ReferenceEquals(l.caller, caller) && Equals(l.callback, callback)) > 0;
	}

	// Listeners whose object has been destroyed are dropped instead of called.
	public static void dispatchEvent(int eventId)
	{
		listeners.RemoveAll(l => l.caller is not null && l.caller == null);
		foreach (var l in listeners.ToArray())
		{
			if (l.id == eventId)
			{
				l.callback(new LTEvent());
			}
		}
	}
}

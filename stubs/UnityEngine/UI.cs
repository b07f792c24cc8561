// Stand-in for Unity's UI: UnityEngine.UI (Text, Image, Button), UnityEngine.Events (UnityEvent), Canvas, RectTransformUtility (Unity engine API).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}

	public abstract class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour { }

	public static class RectTransformUtility
	{
		// Overlay canvases only (a null camera): screen pixels are world units, so the point is taken
		// into the rect's local space and tested against its rect.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			Rect r = rect.rect;
			return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;

		// Plain estimate: half an em per character of the longest line, 1.15 em per line.
		public float preferredWidth { get { return text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }

		public float preferredHeight { get { return text.Split('\n').Length * fontSize * 1.15f; } }
	}

	public class Image : Graphic { }

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// What the event system calls on a click: only an interactable, active button fires.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled)
			{
				onClick.Invoke();
			}
		}
	}
}

// Stand-in for UnityEngine.EventSystems: EventTrigger and the event data it passes (Unity engine API).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}

	/// <summary>
	/// Only three of Unity's event types exist here, with Unity's numbers.
	/// </summary>
	public enum EventTriggerType
	{
		PointerDown = 2,
		Drag = 5,
		EndDrag = 14
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		// The event system's calls: each runs the callbacks of the entries for that event.
		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }

		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }

		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }

		/// <summary>
		/// A null callback throws here; Unity skips that entry.
		/// </summary>
		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == id)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}
	}
}

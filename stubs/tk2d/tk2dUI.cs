// Stand-in for 2D Toolkit's UI and camera parts: tk2dUIItem, tk2dUICamera, tk2dCameraAnchor (plug-in API).
using System;
using System.Linq;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
	// The inspector's wiring: a click also sends this message to the target.
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";
	public event Action OnDown;
	public event Action OnUp;

	// Stand-in only: the host presses or releases the item.
	public void SimulateDown() { if (isActiveAndEnabled && OnDown != null) OnDown(); }

	public void SimulateUp() { if (OnUp != null) OnUp(); }

	// Stand-in only: the host's click on the item, raised as the toolkit's UI manager would. An item
	// that is disabled or inactive gets no click, nor one on a layer that no enabled UI camera raycasts.
	public void SimulateClick()
	{
		tk2dUICamera[] cameras = FindObjectsOfType<tk2dUICamera>().Where(c => c.enabled).ToArray();
		if (!isActiveAndEnabled || (cameras.Length > 0 && !cameras.Any(c => (c.raycastLayerMask & 1 << gameObject.layer) != 0)))
		{
			return;
		}
		if (OnClick != null)
		{
			OnClick();
		}
		if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
		{
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
		}
	}
}

public class tk2dUICamera : MonoBehaviour
{
	[SerializeField] internal int raycastLayerMask = -1;

	// Only objects on these layers receive touches through this camera.
	public void AssignRaycastLayerMask(int mask) { raycastLayerMask = mask; }
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] private Vector2 offset;

	// The offset from the anchor point, in pixels; the game's SetOffsetX/SetOffsetY set it.
	public Vector2 AnchorOffsetPixels { get { return offset; } set { offset = value; } }
}

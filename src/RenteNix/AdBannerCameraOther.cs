/*
 * Before each render, copies every setting from the main camera onto this camera, then restores
 * its own depth, clear flags and culling mask.
 */
using UnityEngine;

namespace RenteNix
{
	public class AdBannerCameraOther : MonoBehaviour
	{
		private Camera				camera;

		
		private void Awake()
		{
			camera = gameObject.GetComponent<Camera>();
		}
		
		private void OnPreRender()
		{
			float depth = camera.depth;
			CameraClearFlags cf = camera.clearFlags;
			int cm = camera.cullingMask;
			camera.CopyFrom(Camera.main);
			camera.depth = depth;
			camera.clearFlags = cf;
			camera.cullingMask = cm;
		}
		
		
		private void OnDestroy()
		{
			camera = null;
		}
	}
}

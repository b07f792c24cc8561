using UnityEngine;
using SolvoTix;

namespace RenteNix
{
	public class AdBannerCameraMain : MonoBehaviour
	{
		private float				viewportHeight;
		private Camera				camera;

		
		private void Awake()
		{
			camera = gameObject.GetComponent<Camera>();
		}

		private void Start()
		{
		}

		private void OnPreCull()
		{
			if (camera == null)
				return;
			
			if (CSingleton<AdManager>.IsNull)
				return;

			if (CSingleton<AdManager>.Instance.BannerSize < 0)
				return;

			// Shrinks the viewport from the bottom by the banner height on a 768-unit reference; a
			// 90 banner gives (768-90)/768 ≈ 0.883 of the screen height.
			viewportHeight = (768f - CSingleton<AdManager>.Instance.BannerSize) / 768f;

			// Anchored at the top: y starts at 1-viewportHeight, so the band left empty is at the bottom.
			camera.rect = new Rect(0f, 1f-viewportHeight, 1f, viewportHeight);
		}
		
		private void OnDestroy()
		{
			camera = null;
		}
	}
}

namespace SolvoTix
{
	using UnityEngine;

	/// <summary>
	/// Helper class for GPU preloading of assets (until someone find better solution for Unity)
	/// </summary>
	[RequireComponent( typeof( Camera ) )]
	public class CAssetGPULoader : MonoBehaviour
	{
		private RenderTexture renderTexture;

		private Camera _activeCamera;

		private Camera activeCamera
		{
			get
			{
				if(_activeCamera == null)
				{
					_activeCamera = GetComponent<Camera>();
				}

				return _activeCamera;
			}
		}

		private void Awake()
		{
			// setup RenderTexture
			renderTexture = new RenderTexture( 64, 64, 24 );
			renderTexture.Create();
			activeCamera.targetTexture = renderTexture;
		}

		private void OnDestroy()
		{
			Destroy( renderTexture );
		}

		/// <summary>
		/// Pre-loads object
		/// </summary>
		/// <param name="pObj">Object.</param>
		public void PreLoadObject( GameObject pObj )
		{
			// take a snapshot of object to force GPU to load all textures etc...
			SnapshotObject( pObj );
		}

		private void SnapshotObject( GameObject pObj )
		{
			// Inactive objects are not rendered, so the object is activated and left active
			// afterwards.
			if(!pObj.activeSelf)
				pObj.SetActive( true );
			Vector3 pos = pObj.transform.position;

			// The camera is placed 40 units above the object and looks down at it.
			pos += new Vector3( 0f, 40, 0f );
			activeCamera.transform.position = pos;
			activeCamera.transform.LookAt( pObj.transform.position );
			activeCamera.Render();
			RenderTexture.active = renderTexture;
			RenderTexture.active = null; // added to avoid errors
		}
	}
}

/*
 * Downloads a URL with WWW inside a coroutine, reports start, progress and a final success flag
 * through optional callbacks, and writes the received bytes to a local path. A download succeeds
 * only when WWW reports no error, CONTENT-LENGTH equals the bytes received, and CONTENT-TYPE is
 * application/octet-stream. Otherwise nothing is written and OnEnd receives false.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

namespace RenteNix
{
	public class BundleDownloader : MonoBehaviourGM
	{
		public void DownloadBundle(string bundleUrl, string localFilename, Action OnStart, Action<float> OnProgress, Action<bool> OnEnd)
		{
			StartCoroutine(DowndloadBundle(bundleUrl,
			                               localFilename,
			                               OnStart,
			                               OnProgress,
			                               OnEnd));
		}
		
		
		#region Coroutines
		private IEnumerator DowndloadBundle(string bundleUrl, string localFilename, Action OnStart, Action<float> OnProgress, Action<bool> OnEnd)
		{
			bool downloadOk = false;
			using (WWW www = new WWW(bundleUrl))
			{
				if(OnStart != null)
					OnStart();
				
				// Progress is polled once per fixed-update step, so OnProgress may be called any
				// number of times, including none when the request is already done.
				while(!www.isDone)
				{
					yield return new WaitForFixedUpdate();
					if(OnProgress != null)
						OnProgress(www.progress);
				}
				
				yield return www;
				yield return new WaitForEndOfFrame();
				
				bool statusOk = false;
				string statusString = String.Empty;
				// A response with no headers leaves statusOk false, so the download fails even
				// when WWW reports no error.
				if(www.responseHeaders.Count > 0)
				{
					if(www.responseHeaders.ContainsKey("CONTENT-LENGTH"))
					{
						int expectedSize = -1;
						if(int.TryParse(www.responseHeaders["CONTENT-LENGTH"], out expectedSize))
							statusOk = (expectedSize == www.bytesDownloaded);
					}
					
					
					if(statusOk)
					{
						bool isOctetStream = false;
						if(www.responseHeaders.ContainsKey("CONTENT-TYPE"))
						{
							isOctetStream = (www.responseHeaders["CONTENT-TYPE"] == "application/octet-stream");
						}
						
						statusOk = isOctetStream;
					}
				}
				
				if(www.error == null && statusOk)
				{
					try
					{
						File.WriteAllBytes(localFilename, www.bytes);
						downloadOk = true;
					}
					catch(Exception e)
					{
						Debug.LogError("## bundle error saving: " + e.Message);
					}
				}
				else
					Debug.LogError("## WWW ERROR bundle download: " + bundleUrl + "   -> status" + statusString + "\n" + www.error);
				
				www.Dispose();
			}
			
			yield return new WaitForFixedUpdate();
			
			if(OnEnd != null)
				OnEnd(downloadOk);
			
			// Runs after OnEnd, on both success and failure.
			gm.UnloadAssets();
		}
		
		#endregion
	}
}

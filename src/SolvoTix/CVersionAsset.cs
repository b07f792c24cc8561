using UnityEngine;

namespace SolvoTix
{
	// The build's version, as the build writes it into its asset.
	[CAssetPath("VersionAsset")]
	public class CVersionAsset : CScriptableSingleton<CVersionAsset>
	{
		[SerializeField]
		private string version = "1.0";
		[SerializeField]
		private int build = 1;

		public string GetFullVersion()
		{
			return version + "." + build;
		}
	}
}

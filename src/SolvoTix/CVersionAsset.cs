using UnityEngine;

namespace SolvoTix
{
	// The build's version, as the build writes it into its asset.
	[CAssetPath("VersionAsset")]
	public class CVersionAsset : CScriptableSingleton<CVersionAsset>
	{
		public string BundleVersion = "1.0";
		public int LastBuildId = 1;

		public string GetFullVersion()
		{
			return BundleVersion + "." + LastBuildId;
		}
	}
}

using System.IO;
using UnityEngine;

namespace RenteNix
{
	// Machines shipped as downloadable bundles: where each comes from and whether it is here.
	public class MachineBundles : ObjectGM
	{
		public bool IsMachineDownloaded(MachineInfo mi)
		{
			return Storage.GetInt("bundle_" + mi.assetNum, 0) == 1 && File.Exists(GetMachineLocalFileName(mi));
		}

		public string GetMachineUrlForDownload(MachineInfo mi)
		{
			return gm.urls.Get("bundles") + "machine" + mi.assetNum + ".unity3d";
		}

		public string GetMachineLocalFileName(MachineInfo mi)
		{
			return Path.Combine(Application.persistentDataPath, "machine" + mi.assetNum + ".unity3d");
		}

		public void SetMachineToDownloaded(MachineInfo mi)
		{
			Storage.SetInt("bundle_" + mi.assetNum, 1);
			Storage.Save();
		}
	}
}

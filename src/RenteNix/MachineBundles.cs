using System.IO;
using UnityEngine;

namespace RenteNix
{
	// Where a machine's bundle comes from and lies, and whether it is on the device.
	public class MachineBundles : ObjectGM
	{
		public bool IsMachineDownloaded(MachineInfo mi)
		{
			return Storage.GetBool("bundle_machine_" + mi.assetNum, false) && File.Exists(GetMachineLocalFileName(mi));
		}

		public string GetMachineUrlForDownload(MachineInfo mi)
		{
			return gm.urls.Get("bundles") + "machine" + mi.assetNum;
		}

		public string GetMachineLocalFileName(MachineInfo mi)
		{
			return Path.Combine(Application.persistentDataPath, "machine" + mi.assetNum + ".unity3d");
		}

		public void SetMachineToDownloaded(MachineInfo mi)
		{
			Storage.SetBool("bundle_machine_" + mi.assetNum, true);
		}
	}
}

/*
 * Turns a machine or world asset number into a download URL, a local file path and a stored
 * downloaded flag. All three share one name, "machine" or "world" plus the asset number, so the
 * public pairs differ only in that prefix.
 */
using System.IO;
using UnityEngine;

namespace RenteNix
{
	// Where machine and world bundles download from and to, and which are in.
	public class Bundle : ObjectGM
	{
		/// <summary>
		/// For example, assetNum 3 gives the name "machine3", the storage key "bundle_machine3" and
		/// the file "machine3.unity3d".
		/// </summary>
		public bool IsMachineDownloaded(MachineInfo mi) { return IsDownloaded("machine" + mi.assetNum); }
		public string GetMachineUrlForDownload(MachineInfo mi) { return Url("machine" + mi.assetNum); }
		public string GetMachineLocalFileName(MachineInfo mi) { return LocalFile("machine" + mi.assetNum); }
		public void SetMachineToDownloaded(MachineInfo mi) { SetDownloaded("machine" + mi.assetNum); }

		public bool IsWorldDownloaded(WorldInfo wi) { return IsDownloaded("world" + wi.assetNum); }
		public string GetWorldUrlForDownload(WorldInfo wi) { return Url("world" + wi.assetNum); }
		public string GetWorldLocalFileName(WorldInfo wi) { return LocalFile("world" + wi.assetNum); }
		public void SetWorldToDownloaded(WorldInfo wi) { SetDownloaded("world" + wi.assetNum); }

		/// <summary>
		/// The name is appended to the "bundles" base URL with no separator added.
		/// </summary>
		private string Url(string name) { return gm.urls.Get("bundles") + name; }

		private string LocalFile(string name) { return Path.Combine(Application.persistentDataPath, name + ".unity3d"); }

		// A bundle counts as in once marked and while its file is there.
		private bool IsDownloaded(string name) { return Storage.GetInt("bundle_" + name, 0) == 1 && File.Exists(LocalFile(name)); }

		/// <summary>
		/// A flag set here still counts for nothing once the file is gone.
		/// </summary>
		private void SetDownloaded(string name)
		{
			Storage.SetInt("bundle_" + name, 1);
			Storage.Save();
		}
	}
}

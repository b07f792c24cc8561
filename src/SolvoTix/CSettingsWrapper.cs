/*
 * Holds the data sets of a settings type and runs defaults or Apply over all of them; subclasses
 * list the sets and define merging and copying.
 */
using System;
using UnityEngine;

namespace SolvoTix
{
	[Serializable]
	public abstract class CSettingsWrapper<TClass> where TClass : CSettingsWrapper<TClass>
	{
		protected CSettingsDataBase[] settingsDataBases;

		protected abstract CSettingsDataBase[] GetDataSets();

		public abstract void Apply(TClass pCurrentSettings);

		public abstract void Clone(TClass pFrom);

		/// <summary>
		/// The abstract GetDataSets runs here, before the subclass constructor body, so it can rely
		/// only on field initializers.
		/// </summary>
		protected CSettingsWrapper()
		{
			settingsDataBases = GetDataSets();
		}

		public void ApplyAll()
		{
			for (int i = 0; i < settingsDataBases.Length; i++)
			{
				settingsDataBases[i].Apply();
			}
		}

		public void LoadDefaults(CSettingsDataBase pCurrentSettings)
		{
			pCurrentSettings.LoadDefaults();
			pCurrentSettings.Apply();
		}

		public void LoadAllDefaults()
		{
			for (int i = 0; i < settingsDataBases.Length; i++)
			{
				settingsDataBases[i].LoadDefaults();
				settingsDataBases[i].Apply();
			}
			Debug.Log("Load & Save");
		}
	}
}

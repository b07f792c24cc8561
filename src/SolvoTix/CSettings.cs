/*
 * Keeps the committed settings of type TData plus a working copy, CurrentChanges, that edits go
 * into. Init loads JSON from the persistent data folder or falls back to defaults, applies every
 * data set, then copies the committed data into the working copy. Init must run before the other
 * calls, since the working copy is created there. ApplyChanges merges the edits, raises OnApply,
 * saves the file and refreshes the copy.
 */
using System;
using System.IO;
using UnityEngine;

namespace SolvoTix
{
	public sealed class CSettings<TData> where TData : CSettingsWrapper<TData>, new()
	{
		/// <summary>
		/// Lives under persistentDataPath: streamingAssetsPath is read-only on some platforms.
		/// </summary>
		private readonly string configFileName = "Graphics.json";
		private TData settingsData = new TData();

		public event Action<TData> OnApply;

		public TData CurrentChanges
		{
			get;
			private set;
		}

		public TData SettingsData
		{
			get { return settingsData; }
		}

		public void Init()
		{
			TryLoadFromFile();
			ResetCurrentChanges();
		}

		public void ApplyChanges()
		{
			settingsData.Apply(CurrentChanges);
			if (OnApply != null)
				OnApply(settingsData);
			SaveToFile();
			ResetCurrentChanges();
		}

		public void DiscardChanges()
		{
			ResetCurrentChanges();
		}

		/// <summary>
		/// Resets and applies one data set without saving; InitDefaults with a data set saves as
		/// well.
		/// </summary>
		public void LoadDefaults(CSettingsDataBase pDataSet)
		{
			settingsData.LoadDefaults(pDataSet);
			ResetCurrentChanges();
		}

		public void ResetCurrentChanges()
		{
			CurrentChanges.Clone(settingsData);
		}

		private string GetPathToConfigFile()
		{
			return Path.Combine(Application.persistentDataPath, configFileName);
		}

		public void InitDefaults(CSettingsDataBase pDataSet)
		{
			settingsData.LoadDefaults(pDataSet);
			SaveToFile();
		}

		public void InitDefaults()
		{
			settingsData.LoadAllDefaults();
			SaveToFile();
		}

		private void TryLoadFromFile()
		{
			string filepath = GetPathToConfigFile();

			if (File.Exists(filepath))
			{
				try
				{
					var json = File.ReadAllText(filepath);
					TData data = JsonUtility.FromJson<TData>(json);
					// An empty file reads as null and gets the defaults, as a missing one.
					if (data != null)
						settingsData = data;
					else
						InitDefaults();
				}
				catch (Exception exc)
				{
					InitDefaults();
					CDebug.LogError(exc);
				}
			}
			else
			{
				InitDefaults();
			}

			// Applies every loaded data set on startup, whether it came from the file or from
			// defaults.
			settingsData.ApplyAll();
			CurrentChanges = new TData();
		}

		private void SaveToFile()
		{
			var filepath = GetPathToConfigFile();

			var json = JsonUtility.ToJson(settingsData);
			File.WriteAllText(filepath, json);
		}
	}
}

/*
 * Holds serializable video options and pushes them into Unity's QualitySettings and Screen.
 * LoadDefaults only fills the fields, picking presets from the graphics memory size and a
 * resolution from CUtils. Apply then writes each value only where it differs from the live
 * setting. Nothing reaches the engine until Apply is called.
 */
using System;
using UnityEngine;

namespace SolvoTix {

	[Serializable]
	public class CSettingsDataVideoBase : CSettingsDataBase {

		public enum ELightsQuality {
			None,
			Low,
			Medium,
			Height,
			Ultra,
		}

		public enum EOverallQuality {
			Low,
			Medium,
			Height,
			Ultra,
		}

		public enum EShadowsQuality {
			None,
			Low,
			Medium,
			Height,
			Ultra
		}

		public enum ETextureQuality {
			Low,
			Medium,
			Height,
			Ultra,
		}

		public bool FullScreen;
		public bool VerticalSync;
		public int Width;
		public int Height;
		public ETextureQuality Texture;
		public ELightsQuality Lights;
		public AnisotropicFiltering AnisotropicFiltering;
		public EShadowsQuality Shadows;
		public EOverallQuality QualityLevel;
		
		public override void Apply() {
			base.Apply();
			
			// The quality preset is set first because SetQualityLevel loads a whole preset, and
			// the individual values written below then override what it set.
			if(QualitySettings.GetQualityLevel() != (int)QualityLevel) {
				QualitySettings.SetQualityLevel((int)QualityLevel);
			}
			// vSyncCount 1 waits for every vertical blank and 0 turns sync off.
			int vValueVerticalSync = (VerticalSync ? 1 : 0);
			if(QualitySettings.vSyncCount != vValueVerticalSync) {
				QualitySettings.vSyncCount = vValueVerticalSync;
			}
			//at this moment, this works on compressed textures only
			int vValueTexture = Enum.GetNames(typeof(ETextureQuality)).Length - (int)Texture - 1;
			// Inverts the enum into a mip limit over its four names. For example, Ultra (3) gives
			// 4-3-1 = 0, full resolution, and Low (0) gives 3.
			if(QualitySettings.masterTextureLimit != vValueTexture)	{
				QualitySettings.masterTextureLimit = vValueTexture;
			}
			
			if(QualitySettings.anisotropicFiltering != AnisotropicFiltering) {
				QualitySettings.anisotropicFiltering = AnisotropicFiltering;
			}

			// The resolution call and its PlayerPrefs save are skipped when the size and mode
			// already match.
			if(Screen.width != Width || Screen.height != Height || Screen.fullScreen != FullScreen) {
				SetScreenResolution(Width, Height, FullScreen);
			}

			// Lights and shadows are rewritten on every Apply without comparison. A value outside
			// the enum makes either helper throw ArgumentOutOfRangeException.
			AppyLightsQuality(Lights);
			AppyShadowsQuality(Shadows);
		}
		
		/// <summary>
		/// True maps to ForceEnable and false to Disable. The per-texture Enable mode is never
		/// chosen here.
		/// </summary>
		public void SetAnisotropicFiltering(bool pValue) {
			AnisotropicFiltering = (pValue) ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable;
		}
		/// <summary>
		/// Only stores the size; Apply makes it take effect.
		/// </summary>
		public void SetResolution(int pWidth, int pHeight) {
			Width = pWidth;
			Height = pHeight;	
		}
		
		/// <summary>
		/// graphicsMemorySize is in megabytes, so above 1900 selects Ultra textures, shadows and
		/// lights; otherwise textures are Height and shadows and lights Medium. Anisotropic
		/// filtering is forced on in both branches.
		/// </summary>
		public override void LoadDefaults() {
			QualityLevel = EOverallQuality.Height;
			if(SystemInfo.graphicsMemorySize > 1900) {
				Texture = ETextureQuality.Ultra;
				Shadows = EShadowsQuality.Ultra;
				Lights = ELightsQuality.Ultra;
				SetAnisotropicFiltering(true);
			}
			else {
				Texture = ETextureQuality.Height;
				Shadows = EShadowsQuality.Medium;
				Lights = ELightsQuality.Medium;
				SetAnisotropicFiltering(true);
			}

			VerticalSync = false;
			FullScreen = true;
			SetDefaultResolution();
		}
		
		/// <summary>
		/// Changes the screen mode, then flushes PlayerPrefs to disk.
		/// </summary>
		private void SetScreenResolution(int pWidth, int pHeight, bool pFullScreen) {
			Screen.SetResolution(pWidth, pHeight, pFullScreen);
			PlayerPrefs.Save();
		}
		/// <summary>
		/// Uses the last entry in whatever order CUtils returns. An empty list makes the index -1
		/// and throws.
		/// </summary>
		private void SetDefaultResolution() {
			var vRes = CUtils.GetAvalibleResolutions();
			SetResolution(vRes[vRes.Count-1].width, vRes[vRes.Count-1].height);
		}

		/// <summary>
		/// Shadow distance grows 0, 10, 20, 50, 100 across the levels. None also sets zero
		/// cascades.
		/// </summary>
		private void AppyShadowsQuality(EShadowsQuality pQuality) {
			switch (pQuality) {
				case EShadowsQuality.None: {
					QualitySettings.shadowDistance = 0.00f;
					QualitySettings.shadowCascades = 0;
					QualitySettings.shadowResolution = ShadowResolution.Low;
					break;
				}
				case EShadowsQuality.Low: {
					QualitySettings.shadowDistance = 10.00f;
					QualitySettings.shadowCascades = 2;
					QualitySettings.shadowResolution = ShadowResolution.Low;
					break;
				}
				case EShadowsQuality.Medium: {
					QualitySettings.shadowDistance = 20.00f;
					QualitySettings.shadowCascades = 4;
					QualitySettings.shadowResolution = ShadowResolution.Medium;
					break;
				}
				case EShadowsQuality.Height: {
					QualitySettings.shadowDistance = 50.00f;
					QualitySettings.shadowCascades = 4;
					QualitySettings.shadowResolution = ShadowResolution.High;
					break;
				}
				case EShadowsQuality.Ultra: {
					QualitySettings.shadowDistance = 100.00f;
					QualitySettings.shadowCascades = 4;
					QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
					break;
				}
				default: {
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Caps per-pixel lights at 0, 2, 5, 10 or 15.
		/// </summary>
		private void AppyLightsQuality(ELightsQuality pQuality) {
			switch (pQuality) {
				case ELightsQuality.None: {
					QualitySettings.pixelLightCount = 0;
					break;
				}
				case ELightsQuality.Low: {
					QualitySettings.pixelLightCount = 2;
					break;
				}
				case ELightsQuality.Medium: {
					QualitySettings.pixelLightCount = 5;
					break;
				}
				case ELightsQuality.Height: {
					QualitySettings.pixelLightCount = 10;
					break;
				}
				case ELightsQuality.Ultra: {
					QualitySettings.pixelLightCount = 15;
					break;
				}
				default: {
					throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}

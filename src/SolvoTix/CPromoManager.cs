using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;



namespace SolvoTix
{
	[CSingletonAttribute(true)]
	public class CPromoManager : CSingleton<CPromoManager>
	{
		public class Response
		{
			public class AppInfo
			{
				public AppInfo(string name, string bundleId, string shopUrl, string moreGamesUrl, string imageUrl)
				{
					Name = name;
					BundleId = bundleId;
					ShopUrl = shopUrl;
					MoreGamesUrl = moreGamesUrl;
					ImageUrl = imageUrl;
				}

				public string Name
				{
					get;
					private set;
				}

				public string BundleId
				{
					get;
					private set;
				}

				public string ShopUrl
				{
					get;
					private set;
				}

				public string MoreGamesUrl
				{
					get;
					private set;
				}

				public string ImageUrl
				{
					get;
					private set;
				}
			}

			public interface Parser
			{
				Response ParseResponse(string response);
			}

			public string settingsJson;

			public List<AppInfo> appInfos = new List<AppInfo>();
		}

		public class AppInfo
		{
			string url;
			string moreGamesUrl;

			public AppInfo(string name, string bundleId, string url, string moreGamesUrl, Texture2D image)
			{
				Name = name;
				BundleId = bundleId;
				this.url = url;
				this.moreGamesUrl = moreGamesUrl;
				Image = image;
			}

			public string Name
			{
				get;
				private set;
			}

			public string BundleId
			{
				get;
				private set;
			}

			public string Url
			{
				get
				{
					return string.IsNullOrEmpty(url) ? moreGamesUrl : url;
				}
				private set
				{}
			}

			public string MoreGamesUrl
			{
				get
				{
					return string.IsNullOrEmpty(moreGamesUrl) ? url : moreGamesUrl;
				}
				private set
				{}
			}

			public Texture2D Image
			{
				get;
				private set;
			}
		}

		private const string prefsAppName = "promoAppName";
		private const string prefsAppBundleId = "promoAppBundleId";
		private const string prefsAppUrl = "promoAppUrl";
		private const string prefsAppMoreGamesUrl = "promoAppMoreGamesUrl";
		private const string prefsAppImageUrl = "promoAppImageUrl";
		private const string prefsHitPeriodHours = "promoHitPeriodHours";
		private const string prefsNextHitTime = "promoNextHitTime";
		private const string prefsInstallTime = "promoInstallTime";
		private const string prefsInstalledAppPrefix = "promoInstalledApp";

		private AppInfo appInfo;
		private int hitPeriodHours = 24;
		private DateTime nextHitTime = default(DateTime);
		private DateTime installTime = default(DateTime);

		private bool inited = false;

		private static string imageFilePath
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "promoAppImage.png");
			}
		}

		private Response.Parser responseParser;

		public AppInfo PromoAppInfo
		{
			get
			{
				return InfoValid(true, true) && !IsAppInstalled() ? appInfo : null;
			}
		}

		public string MoreGamesAppInfo
		{
			get
			{
				return InfoValid() && !IsAppInstalled() ? appInfo.MoreGamesUrl : String.Empty;
			}
		}

		protected override void Init()
		{
			if (inited)
				return;
			inited = true;
			LoadInfo();
			hitPeriodHours = PlayerPrefs.GetInt(prefsHitPeriodHours, 24);
			nextHitTime = GetDateTimePref(prefsNextHitTime);
			installTime = GetDateTimePref(prefsInstallTime);
		}

		public void SetResponseParser(Response.Parser responseParser)
		{
			this.responseParser = responseParser;
		}

		public void SetHitPeriodHours(int hitPeriodHours)
		{
			hitPeriodHours = Mathf.Clamp(hitPeriodHours, 1, 24 * 7);
			this.hitPeriodHours = hitPeriodHours;
			PlayerPrefs.SetInt(prefsHitPeriodHours, hitPeriodHours);
		}

		public void RefreshInfo(Action OnInfoRefreshed = null)
		{
			StartCoroutine(Hit(false, OnInfoRefreshed));
		}

		public void SetAppInstalling()
		{
			if (InfoValid())
			{
				installTime = DateTime.Now + TimeSpan.FromDays(1);
				SetDateTimePref(prefsInstallTime, installTime);
			}
		}

		public bool AppInstallFinished()
		{
			return InfoValid() && CheckInstallTime() >= DateTime.Now && IsAppInstalled();
		}

		public void SetPlayerRewarded()
		{
			if (AppInstallFinished())
			{
				PlayerPrefs.SetInt(prefsInstalledAppPrefix + appInfo.BundleId, 1);
				DeleteInfo();
				installTime = default(DateTime);
				SetDateTimePref(prefsInstallTime, installTime);
				StartCoroutine(Hit(true));
			}
		}

		private IEnumerator Hit(bool force = false, Action OnInfoRefreshed = null)
		{
			if (!force && nextHitTime > DateTime.Now)
				yield break;
			
			if (responseParser == null)
				yield break;
			
			if (CheckInstallTime() != default(DateTime))
				yield break;

			string url = HitUrl;
			WWW www = new WWW(url);

			yield return www;

			if (!String.IsNullOrEmpty(www.error))
			{
				nextHitTime = DateTime.Now + TimeSpan.FromHours(1);
				SetDateTimePref(prefsNextHitTime, nextHitTime);
				www.Dispose();
				yield break;
			}

			nextHitTime = DateTime.Now + TimeSpan.FromHours(hitPeriodHours);
			SetDateTimePref(prefsNextHitTime, nextHitTime);
			Response response = responseParser.ParseResponse( www.text);
			www.Dispose();
			// A reply that does not parse is rejected.
			if (response == null)
				yield break;

			if (response.settingsJson != null)
			{
				COnlineSettings.Instance.SaveSettings(response.settingsJson);
			}

			if (response.appInfos == null)
			{
				yield break;
			}

			bool promote = false;
			foreach (var app in response.appInfos)
			{
				if(!IsAppInstalled(app.BundleId))
				{
					promote = true;
					SaveInfo(app,OnInfoRefreshed);
					break;
				}
			}

			if (response.appInfos.Count == 0 ||  promote == false)
			{
				DeleteInfo();
				if (OnInfoRefreshed != null)
					OnInfoRefreshed();
			}
		}

		private ObscuredString HitUrl
		{
			get
			{
				string hitUrl = "https://data.promo-service.example/req/apps/list2/";
				hitUrl += "android" + "/";
				hitUrl += Application.bundleIdentifier;

				return hitUrl;
			}
		}

		private bool IsAppInstalled()
		{
			if (appInfo == null)
				return false;
			return IsAppInstalled(appInfo.BundleId);
		}

		private bool IsAppInstalled(string bundleId)
		{
			if (String.IsNullOrEmpty(bundleId))
				return false;

			bool installed = false;

			installed = PlayerPrefs.GetInt(prefsInstalledAppPrefix + bundleId, 0) == 1;

			if (installed)
				return true;

			#if UNITY_ANDROID
			AndroidJavaObject launchIntent = null;
			try
			{
				var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var intentObject = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

				var packageManager = intentObject.Call<AndroidJavaObject>("getPackageManager");
				Debug.Log(" ********LaunchOtherApp ");
				launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
			}
			catch (System.Exception e)
			{
				Debug.Log("exception" + e.Message);
			}

			if (launchIntent == null)
				return false;

			#endif
			return true;
		}

		private DateTime GetDateTimePref(string name)
		{
			string tmp = PlayerPrefs.GetString(name);
			if (String.IsNullOrEmpty(tmp))
			{
				DateTime dt = default(DateTime);
				SetDateTimePref(name, dt);
				return dt;
			}
			var initDateBinary = Convert.ToInt64(tmp);
			return DateTime.FromBinary(initDateBinary);
		}

		private void SetDateTimePref(string name, DateTime dateTime)
		{
			PlayerPrefs.SetString(name, dateTime.ToBinary().ToString());
		}

		private DateTime CheckInstallTime()
		{
			if(installTime < DateTime.Now)
			{
				installTime = default(DateTime);
				SetDateTimePref(prefsInstallTime, installTime);
			}
			return installTime;
		}

		private void SaveInfo(Response.AppInfo app, Action OnInfoRefreshed = null)
		{
			if (string.IsNullOrEmpty(app.BundleId) || (string.IsNullOrEmpty(app.ShopUrl) && string.IsNullOrEmpty(app.MoreGamesUrl)))
			{
				if (OnInfoRefreshed != null)
					OnInfoRefreshed();
				return;
			}
			if (!PlayerPrefs.GetString(prefsAppName, string.Empty).Equals(app.Name)
				|| !PlayerPrefs.GetString(prefsAppBundleId, string.Empty).Equals(app.BundleId)
				|| !PlayerPrefs.GetString(prefsAppUrl, string.Empty).Equals(app.ShopUrl)
				|| !PlayerPrefs.GetString(prefsAppMoreGamesUrl, string.Empty).Equals(app.MoreGamesUrl)
				|| !PlayerPrefs.GetString(prefsAppImageUrl, string.Empty).Equals(app.ImageUrl))
			{
				if (!string.IsNullOrEmpty(app.ImageUrl))
				{
					StartCoroutine(FetchImageAtUrl(app.ImageUrl, delegate(Texture2D texture)
					{
						if (!texture || !SaveImage(texture))
						{
							if (OnInfoRefreshed != null)
								OnInfoRefreshed();
							return;
						}
						PlayerPrefs.SetString(prefsAppName, app.Name);
						PlayerPrefs.SetString(prefsAppBundleId, app.BundleId);
						PlayerPrefs.SetString(prefsAppUrl, app.ShopUrl);
						PlayerPrefs.SetString(prefsAppMoreGamesUrl, app.MoreGamesUrl);
						PlayerPrefs.SetString(prefsAppImageUrl, app.ImageUrl);
						appInfo = new AppInfo(app.Name, app.BundleId, app.ShopUrl, app.MoreGamesUrl, texture);
						if (OnInfoRefreshed != null)
							OnInfoRefreshed();
					}));
				}
				else
				{
					PlayerPrefs.SetString(prefsAppName, app.Name);
					PlayerPrefs.SetString(prefsAppBundleId, app.BundleId);
					PlayerPrefs.SetString(prefsAppUrl, app.ShopUrl);
					PlayerPrefs.SetString(prefsAppMoreGamesUrl, app.MoreGamesUrl);
					PlayerPrefs.SetString(prefsAppImageUrl, app.ImageUrl);
					appInfo = new AppInfo(app.Name, app.BundleId, app.ShopUrl, app.MoreGamesUrl, null);
					if (OnInfoRefreshed != null)
						OnInfoRefreshed();
				}
			}
			else
			{
				if (OnInfoRefreshed != null)
					OnInfoRefreshed();
			}
		}

		private void LoadInfo()
		{
			string name = PlayerPrefs.GetString(prefsAppName, string.Empty);
			string bundleId = PlayerPrefs.GetString(prefsAppBundleId, string.Empty);
			string url = PlayerPrefs.GetString(prefsAppUrl, string.Empty);
			string moreGamesUrl = PlayerPrefs.GetString(prefsAppMoreGamesUrl, string.Empty);
			Texture2D image = LoadImage();
			appInfo = new AppInfo(name, bundleId, url, moreGamesUrl, image);
			if (!InfoValid())
				DeleteInfo();
		}

		private void DeleteInfo()
		{
			PlayerPrefs.DeleteKey(prefsAppName);
			PlayerPrefs.DeleteKey(prefsAppBundleId);
			PlayerPrefs.DeleteKey(prefsAppUrl);
			PlayerPrefs.DeleteKey(prefsAppMoreGamesUrl);
			PlayerPrefs.DeleteKey(prefsAppImageUrl);
			File.Delete(imageFilePath);
			appInfo = null;
		}

		private bool InfoValid(bool imageNeeded = false, bool nameNeeded = false)
		{
			if (appInfo == null)
				return false;
			if (string.IsNullOrEmpty(appInfo.BundleId))
				return false;
			if (string.IsNullOrEmpty(appInfo.Url) && string.IsNullOrEmpty(appInfo.MoreGamesUrl))
				return false;
			if (nameNeeded && string.IsNullOrEmpty(appInfo.Name))
				return false;
			if (imageNeeded && appInfo.Image == null)
				return false;
			return true;
		}

		private IEnumerator FetchImageAtUrl(string url, Action<Texture2D> OnGetTexture)
		{
			WWW www = new WWW(url);
			yield return www;
			// A failed download gives null, so the caller still hears of it.
			if (OnGetTexture != null)
				OnGetTexture(string.IsNullOrEmpty(www.error) ? www.texture : null);
			www.Dispose();
			www = null;
		}

		private bool SaveImage(Texture2D texture)
		{
			try
			{
				var bytes = texture.EncodeToPNG();
				File.WriteAllBytes(imageFilePath, bytes);
				return true;
			}
			catch
			{
			}
			return false;
		}

		private Texture2D LoadImage()
		{
			if (File.Exists(imageFilePath))
			{
				try
				{
					var texture = new Texture2D(740, 330, TextureFormat.RGB24, false);
					var bytes = File.ReadAllBytes(imageFilePath);
					texture.LoadImage(bytes);
					return texture;
				}
				catch
				{
					File.Delete(imageFilePath);
				}
			}
			return null;
		}
	}
}

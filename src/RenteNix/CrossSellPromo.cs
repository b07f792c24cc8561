/*
 * Shows a window that promotes another app and offers a coin reward for installing it. Each time
 * the window starts to show, it reads the current promo app from CPromoManager and fills the
 * title, image and offer text from it. That info is cached in appInfo for Install to use. OnEnable
 * and OnDisable add and remove the button handlers and font registration as a pair. Install opens
 * the app's URL, marks the install as under way, then closes the window; Later only closes it.
 */
using SolvoTix;
using Libs;
using UnityEngine;


namespace RenteNix
{



	public class CrossSellPromo : Window
	{
		
		
		[Space(10f)]
		public tk2dTextMesh title;
		public tk2dSpriteFromTexture image;
		public tk2dTextMesh offer;
		public tk2dUIItem installButton;
		public tk2dUIItem laterButton;

		tk2dCameraAnchor anch;
		CPromoManager.AppInfo appInfo;


		public CrossSellPromo() {
		}


		public override void Awake() {
			
			base.Awake();
			
			
			Assert.IsAssigned(title);
			Assert.IsAssigned(image);
			Assert.IsAssigned(offer);
			Assert.IsAssigned(installButton);
			Assert.IsAssigned(laterButton);
			
			// The image stays hidden until a promo texture is found in OnShowWindowStart.
			image.gameObject.SetActive(false);
		}


		public override void OnEnable() {
			
			base.OnEnable();
			
			installButton.OnClick += Install;
			laterButton.OnClick += Hide;
			
			gm.FontObserver.RegisterText(title);
			gm.FontObserver.RegisterText(offer);
		}


		public override void OnDisable() {
			
			base.OnDisable();
			
			installButton.OnClick -= Install;
			laterButton.OnClick -= Hide;
			
			gm.FontObserver.UnregisterText(title);
			gm.FontObserver.UnregisterText(offer);
		}


		public override void OnShowWindowStart() {
			
			base.OnShowWindowStart();


			appInfo = CPromoManager.Instance.PromoAppInfo;
			
			// With no promo app, only the install button is hidden; the later button still closes
			// the window.
			if (appInfo == null) {
				installButton.gameObject.SetActive(false);
				return;
			}
			installButton.gameObject.SetActive(true);
	
			title.text = CTranslation.Instance.GetText("CrossSellPromo.InstallNewGame") + " " + appInfo.Name;
			title.ScaleToSize(650f, 1f);


			Texture2D img = appInfo.Image;
			if (img != null) {
				image.texture = img;
				image.gameObject.SetActive(true);
			}
			
	
			offer.text = CTranslation.Instance.GetText("CrossSellPromo.GetCoins", Utils.GetNumberWithSign(gm.PromoAppReward));

		}
		
		
		/// <summary>
		/// The URL is opened before the manager is told an install is starting and before the
		/// window hides.
		/// </summary>
		void Install() {
			
			// This guards against a null appInfo, which happens when no promo app was available at
			// show time.
			if (appInfo == null) {
				return;
			}
			
			Application.OpenURL(appInfo.Url);
			
			CPromoManager.Instance.SetAppInstalling();
			Hide();
		}
		

		void Hide() {
			ShowWindow(false, null);
		}
		
		
		public override void OnDestroy() {
			
			base.OnDestroy();
			
			// References are cleared on destroy so the window no longer holds its UI objects.
			title = null;
			image = null;
			offer = null;
			installButton = null;
			laterButton = null;
			
		}

		
	}



}

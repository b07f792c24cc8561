/*
 * Wraps the Prime31 Facebook plugin for one game object: it starts the plugin once, forwards
 * login, logout, session checks and share dialogs, and reacts to plugin events. When a session
 * opens, it fetches the user's profile, and a guest player takes the Facebook name and id before
 * storage is saved. OnGetMe subscribers are then called, and the profile picture is taken from
 * memory or downloaded. A received picture is kept in memory, passed to OnGetPicture subscribers
 * and written as a PNG under the persistent data path, which ProfilePicture reads back on a later
 * run. Login failure and logout clear both the texture and the file.
 */
using Prime31;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace RenteNix
{
	public class FCB : MonoBehaviourGM
	{
		enum FacebookAction{
			none,
			share
		}
		private string userId;
		private bool inited;
		/// <summary>
		/// Both events are private, so outside code reaches them only through the Register and
		/// UnRegister methods.
		/// </summary>
		private event Action OnGetMe;
		private event Action<Texture2D> OnGetPicture;
		private Texture2D picture;

		public string appID = "YOUR_FACEBOOK_APP_ID";
		public string appLink = "https://www.facebook.com/examplegamepage";

		/// <summary>
		/// One path is shared by ProfilePicture, OnPicture and SetToDefault, so reading, writing
		/// and deleting always act on the same file.
		/// </summary>
		private string profileImageFile
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "profileImage.png");
			}
		}

		public Texture2D ProfilePicture
		{
			get
			{
				// A texture in memory is returned first; otherwise the file is tried, and an
				// unreadable file is deleted so later reads return null without retrying it.
				if(this.picture != null)
					return this.picture;

				if(File.Exists(this.profileImageFile))
				{
					try
					{
						Texture2D profile = new Texture2D(60, 60, TextureFormat.RGB24, false);
						byte[] data = File.ReadAllBytes(this.profileImageFile);
						// LoadImage resizes the texture to the stored image, so the 60x60 size
						// only matters until the data is loaded. A file it cannot read goes to the catch.
						if (!profile.LoadImage(data))
							throw new InvalidDataException();

						picture = profile;

						profile = null;
						data = null;

						return this.picture;
					}
					catch (Exception)
					{
						File.Delete(this.profileImageFile);
					}
				}

				return null;
			}
		}

		void Start ()
		{
			this.Init ();
		}

		void SetToDefault()
		{
			this.picture = null;
			if (File.Exists(this.profileImageFile))
			{
				File.Delete(this.profileImageFile);
			}
		}

		void OnEnable()
		{
			FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
			FacebookManager.loginFailedEvent += OnLoginFailedEvent;
			FacebookManager.gameDialogFailedEvent += DialogFailedEvent;
			FacebookManager.shareDialogSucceededEvent += ShareDialogSucceededEvent;
			FacebookManager.shareDialogFailedEvent += ShareDialogFailedEvent;
		}
		// Remove all event handlers
		void OnDisable()
		{
			FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
			FacebookManager.loginFailedEvent -= OnLoginFailedEvent;
			FacebookManager.gameDialogFailedEvent -= DialogFailedEvent;
			FacebookManager.shareDialogSucceededEvent -= ShareDialogSucceededEvent;
			FacebookManager.shareDialogFailedEvent -= ShareDialogFailedEvent;
		}

		void OnSessionOpenedEvent ()
		{
			Facebook.instance.getMe( (error, result) => {
				if ( error == null && result != null)
				{
					userId = result.id;
					// Only a guest is renamed and saved, so an already named player keeps its name;
					// the picture is fetched for either.
					if(gm.PlayerIsGuest)
					{
						gm.PlayerName = result.name;
						gm.FcbId = result.id;						
						gm.PlayerIsGuest = false;
						Storage.Save();
					}

					string location = null == result.location ? string.Empty : result.location.name;
					if (null != OnGetMe)
						OnGetMe();
					// Unity treats a null or destroyed texture as false. A picture already in
					// memory still goes through OnPicture, so subscribers are notified and the
					// file is rewritten.
					if(picture)
					{
						this.OnPicture(picture);
					}
					else
					{
						// Asks the Graph API for a 60x60 picture; the coroutine runs on this
						// component and hands the result to OnPicture.
						string path = "http://graph.facebook.com/" + userId + "/picture?type=normal&height=60&width=60";
						StartCoroutine(Facebook.instance.fetchImageAtUrl(path, this.OnPicture));
					}
				}
			});			
		}

		void OnPicture(Texture2D tex)
		{
			// A null texture leaves the previous picture and file untouched.
			if(tex == null)
				return;

			this.picture = tex;
			if(this.OnGetPicture != null)
				this.OnGetPicture(tex);

			// A failed encode or write is ignored, so the picture stays in memory but the next run
			// finds no file.
			try
			{
				byte[] png = tex.EncodeToPNG();
				File.WriteAllBytes(this.profileImageFile, png);
			}
			catch (Exception)
			{
			}
		}

		void OnLoginFailedEvent( P31Error error )
		{
			SetToDefault();
		}

		public void RegisterOnGetMe(Action OnMe)
		{
			this.OnGetMe += OnMe;
		}

		public void UnRegisterOnGetMe(Action OnMe)
		{
			this.OnGetMe -= OnMe;
		}

		public void RegisterOnGetPicture(Action<Texture2D> OnGetPict)
		{
			this.OnGetPicture += OnGetPict;
		}

		public void UnRegisterOnGetPicture(Action<Texture2D> OnGetPict)
		{
			this.OnGetPicture -= OnGetPict;
		}

		void DialogFailedEvent (P31Error error)
		{
		}

		void ShareDialogSucceededEvent (string postId)
		{
		}

		void ShareDialogFailedEvent (P31Error error)
		{
		}


		/// <summary>
		/// The flag limits FacebookCombo.init to one call per component, and each public plugin
		/// call runs Init first, so these calls do not depend on Start having run.
		/// </summary>
		void Init()
		{
			if (this.inited)
				return;

			this.inited = true;
			FacebookCombo.init ();
		}

		public void Login()
		{
			this.Init ();
			FacebookCombo.login ();
		}

		public void Logout()
		{
			this.Init ();
			// Local picture state is cleared before the plugin logout call.
			this.SetToDefault();
			FacebookCombo.logout ();
		}

		public void IsLoggedIn(Action<bool> OnCheckDone)
		{
			this.Init ();
			// The answer arrives later through the callback, not as a return value.
			Facebook.instance.checkSessionValidityOnServer(OnCheckDone);
		}

		public bool IsSessionValid()
		{
			this.Init ();
			return Prime31.FacebookCombo.isSessionValid();
		}

		public void Like()
		{
			Application.OpenURL(this.appLink);
		}

		public void Share()
		{
			this.DoShare("Royal Slots Journey","Let's play Royal Slots Journey with me and beat me!");
		}

		public void DoShare(string name, string desc, string wantedLink = null)
		{
			// Only a null link falls back to the URL stored under that key; an empty string is
			// sent as given.
			string link = null == wantedLink ? gm.urls.Get ("stonehenge_royal") : wantedLink;

			var arguments = new Dictionary<string,object>
			{
				{ "app_id", this.appID },
				{ "link", link },
				{ "name", name },
				{ "caption", "available on the App Store and Google Play" },
				{ "description", desc },        
			};

			FacebookCombo.showFacebookShareDialog( arguments );
		}

		public override void OnDestroy ()
		{
			// After base cleanup, drops all subscribers and the texture reference held by this
			// component.
			base.OnDestroy ();

			this.OnGetMe = null;
			this.OnGetPicture = null;
			this.picture = null;
		}		
	}

	public class FacebookEventListener : MonoBehaviour
	{

	}
}

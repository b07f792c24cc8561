/*
 * Shows the end-of-tournament result dialog. InitWindow fills the score, position, prize and
 * top-three rows from one UserTournamentPositionInfo and stores the OK callback. ClickOK runs that
 * callback at most once and then hides the window. While the window is enabled, its text meshes
 * are registered with the font observer and the OK handler is attached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolvoTix;

namespace RenteNix
{
	public class TournamentWinWindow : Window
	{
		[Space(10)]
		public tk2dTextMesh title;
		public tk2dTextMesh scoreText;
		public tk2dTextMesh posText;
		public tk2dTextMesh winText;
		public GameObject errorMessage;

		[Space(10)]
		public tk2dUIItem okButton;

		Action okAction;
		
		[Header("Top 3")]
		public List<TournamentUserItem> top3items = new List<TournamentUserItem>();
		
		public override void Awake ()
		{
			base.Awake();
			
		    Libs.Assert.IsAssigned(title);
			Libs.Assert.IsAssigned(errorMessage);
			Libs.Assert.IsAssigned(scoreText);
			Libs.Assert.IsAssigned(posText);
			Libs.Assert.IsAssigned(winText);
			
			Libs.Assert.IsAssigned(okButton);
			// Starts hidden; InitWindow switches it on only when showError is true.
			errorMessage.Deactivate();
		}
		
		public override void OnEnable ()
		{
			base.OnEnable ();
			
			gm.FontObserver.RegisterText(scoreText);
			gm.FontObserver.RegisterText(posText);
			gm.FontObserver.RegisterText(winText);
			
			// ClickOK disables the button, so it is re-enabled on every show.
			okButton.enabled = true;
			okButton.OnClick += ClickOK;
		}
		
		public override void OnDisable ()
		{
			// Unregistering is skipped once the GameManager singleton no longer exists.
			if (!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(scoreText);
				gm.FontObserver.UnregisterText(posText);
				gm.FontObserver.UnregisterText(winText);
			}
			
			base.OnDisable ();
			
			okButton.OnClick -= ClickOK;
		}
		
		public void InitWindow(UserTournamentPositionInfo posInfo, Action onOKAction, bool showError)
		{
			errorMessage.SetActive(showError);
			scoreText.text = CTranslation.Instance.GetText("Tournaments.YourScore") +" "+ Utils.GetNumber(posInfo.endPoints);
			posText.text = CTranslation.Instance.GetText("Tournaments.YourPositionOf", Utils.GetNumber(posInfo.endPosition), Utils.GetNumber(posInfo.userCount));
			winText.text = CTranslation.Instance.GetText("Tournaments.YouWin") +" "+ Utils.GetNumberWithSign(posInfo.endPrize);
			
			RefreshTop3Info(posInfo);
			
			okAction = onOKAction;
		}
		
		void RefreshTop3Info(UserTournamentPositionInfo posInfo)
		{
			if (posInfo == null) return;
			
			if (posInfo.top3Users.Count > 0)
			{
				for (var i = 0; i < posInfo.top3Users.Count; i++)
				{
					var user = posInfo.top3Users[i];
					
					// The rank is index plus one. top3items needs at least as many entries as
					// top3Users.
					top3items[i].Refresh(user.uid, user.fcbId, user.name, (i + 1), user.points, null, true);
				}
			}	
		}
		
		void ClickOK()
		{
			// Disabling the button first blocks a second click while the window hides. Clearing
			// okAction afterwards means the callback runs once per InitWindow.
			okButton.enabled = false;
			
			if (okAction != null)
			{
				okAction();
				okAction = null;
			}
			
			HideWindow();
		}
	}
}

/*
 * Runs a dialog with a title copied into a shadow text, a message, and either OK alone or OK and
 * Cancel. InitDialog has to run before the window is enabled, because OnEnable lays out the
 * buttons from the mode stored there. OnEnable also subscribes the click handlers and registers
 * the texts with the font observer, and OnDisable undoes both. Each action runs at most once per
 * InitDialog, because it is cleared after being called.
 */
using UnityEngine;
using System;

using CodeStage.AntiCheat.ObscuredTypes;

using SolvoTix;

namespace RenteNix
{
	public class DialogVindow : Window
	{
		#region Enums
		public enum DialogVindowMode
		{
			ok,
			okCancel
		};
		#endregion

		#region Fields
		[Space(10)]
		public tk2dTextMesh title;

		public tk2dTextMesh message;
		public tk2dTextMesh shadow;

		[Space(10)]
		public tk2dUIItem okButton;
		public tk2dUIItem cancelButton;

		private Action okAction;
		private Action cancelAction;
		private bool	wannaHide		=	true;
		private DialogVindowMode mode = DialogVindowMode.okCancel;
		#endregion




		#region MonoBehaviour methods
		public override void Awake()
		{
			base.Awake();
			Libs.Assert.IsAssigned(title);
			Libs.Assert.IsAssigned(shadow);
			Libs.Assert.IsAssigned(message);
			Libs.Assert.IsAssigned(okButton);
			Libs.Assert.IsAssigned(cancelButton);
		}
		
		
		public void InitDialog(string tit,
		                       string mess,
		                       DialogVindowMode showMode,
		                       Action onOKAction,
		                       Action onCancelAction,
							   bool hideOnOKButton = true)
		{
			title.text = tit;
			shadow.text = tit;
			message.text = mess;

			// When false, OK runs its action but leaves the dialog open; Cancel always hides it.
			wannaHide = hideOnOKButton;

			mode = showMode;

			okAction = onOKAction;
			cancelAction = onCancelAction;
		}

		public override void OnEnable()
		{
			base.OnEnable();

			gm.FontObserver.RegisterText(title);
			gm.FontObserver.RegisterText(shadow);
			gm.FontObserver.RegisterText(message);

			// Re-enables buttons that ClickOK or ClickCancel disabled during the previous showing.
			okButton.enabled = true;
			cancelButton.enabled = true;
			
			// OK alone is centred; with Cancel, the two buttons sit 200 units either side of the
			// centre.
			switch(mode)
			{
				case DialogVindowMode.ok:
					okButton.gameObject.SetLocalPositionX(0);
					cancelButton.gameObject.Deactivate();
				break;

				case DialogVindowMode.okCancel:
					okButton.gameObject.SetLocalPositionX(-200);
					cancelButton.gameObject.SetLocalPositionX(200);
					cancelButton.gameObject.Activate();
				break;
			}
			
			okButton.OnClick += ClickOK;
			cancelButton.OnClick += ClickCancel;
		}
		
		public override void OnDisable()
		{
			// Skips unregistering when the GameManager singleton is null.
			if(!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(title);
				gm.FontObserver.UnregisterText(shadow);
				gm.FontObserver.UnregisterText(message);
			}
			
			base.OnDisable();
			okButton.OnClick -= ClickOK;
			cancelButton.OnClick -= ClickCancel;
		}
		#endregion




		#region Private methods
		private void ClickOK()
		{
			// Disabling the button blocks repeat clicks. With wannaHide false, OK stays disabled
			// until the window is enabled again.
			okButton.enabled = false;
			if(okAction != null)
			{
				okAction();
				okAction = null;
			}
			
			if(wannaHide)
				HideWindow();
		}

		private void ClickCancel()
		{
			cancelButton.enabled = false;
			if(cancelAction != null)
			{
				cancelAction();
				cancelAction = null;
			}

			HideWindow();
		}
		#endregion


		public override void OnDestroy()
		{
			base.OnDestroy();
			
			okAction = null;
			cancelAction = null;
		}
	}
}

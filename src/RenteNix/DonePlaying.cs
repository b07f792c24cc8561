/*
 * Shows a confirmation window during a special game, warning the player what they lose by leaving.
 * Start picks the warning text from the machine's special game type. Other types leave the text
 * unchanged. Continue just hides the window. Exit sends the player home through the game
 * controller. Once hiding finishes, the object deactivates itself, which runs OnDisable and
 * removes the button handlers.
 */
using SolvoTix;
using Libs;
using UnityEngine;



namespace RenteNix
{


	public class DonePlaying : Window
	{
		
		
		[Space(10f)]
		public GameController gameController;
		
		[Space(10f)]
		public tk2dTextMesh infoText;
		
		public tk2dUIItem contButton;
		public tk2dUIItem exitButton;

		
		
		public DonePlaying() {
			
			
		}
		
	
		void Start() {
			
			Assert.IsAssigned(gameController);
			Assert.IsAssigned(infoText);
			Assert.IsAssigned(contButton);
			Assert.IsAssigned(exitButton);


			switch (gm.machineInfo.specialGameType) {
				case SpecialGameType.megaWin:
					infoText.text = CTranslation.Instance.GetText("Megawin.YouWillLoseYourItems");
					break;
					
				case SpecialGameType.megaWinProgress:
					infoText.text = CTranslation.Instance.GetText("Megawin.YouWillLoseYourProgress");
					break;
					
				case SpecialGameType.wilds:
					infoText.text = CTranslation.Instance.GetText("Megawin.YouWillLoseYourSpecialGame");
					break;
			}
		}
		

		public override void OnEnable() {
			
			base.OnEnable();
			
			gm.FontObserver.RegisterText(infoText);
			
			contButton.OnClick += HideWindow;
			exitButton.OnClick += Exit;
		}
		
		
		public override void OnDisable() {
			
			// The GameManager singleton may already be gone during teardown, so unregistering the
			// font is skipped then.
			if (!CSingleton<GameManager>.IsNull) {
				gm.FontObserver.UnregisterText(infoText);
			}
			
			base.OnDisable();
			
			contButton.OnClick -= HideWindow;
			exitButton.OnClick -= Exit;
		}


		
		void Exit() {
			gameController.GoHome();
		}



		public override void OnWindowHidden() {
			
			base.OnWindowHidden();
			
			// Deactivating here, after the hide has completed, lets any hide transition finish
			// first.
			gameObject.Deactivate();
		}
		

	}

}

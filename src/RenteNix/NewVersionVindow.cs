/*
 * A window whose update button, only while the window is enabled, opens a store URL looked up by
 * key.
 */
using UnityEngine;

namespace RenteNix
{
	public class NewVersionVindow : Window {
		[Space(10)]
		public tk2dUIItem				updateButton;

		public NewVersionVindow() {
		}
	
		public override void Awake() {
			base.Awake();
			
			Libs.Assert.IsAssigned(
								updateButton
								);
		}
		
		public override void OnEnable() {
			// Paired with the removal in OnDisable, so re-enabling never adds UpdateApp twice.
			updateButton.OnClick += UpdateApp;
		}
		
		public override void OnDisable() {
			updateButton.OnClick -= UpdateApp;
		}
	
		private void UpdateApp() {
			string url_str;
			url_str = gm.urls.Get("itunes");
			url_str = gm.urls.Get("google_play");
			Application.OpenURL(url_str);
		}
	}
}

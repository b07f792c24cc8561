/*
 * Drives one bonus game slot of the daily bonus window. It shows a machine's bonus icon, moves a
 * frame and the start button over itself when selected, and shakes or fades the icon on request.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
	public class DailyBonusGame : MonoBehaviour
	{
		#region Fields
		public int BonusGameId
		{
			get; 
			private set;
		}

		[Space(10)]
		public tk2dSprite bonusIcon;
		public GameObject ram;
		public AlphaHelper startButton;
		#endregion




		#region MonoBehaviour methods
		private void Awake()
		{
			Libs.Assert.IsAssigned(bonusIcon);
			Libs.Assert.IsAssigned(ram);
			Libs.Assert.IsAssigned(startButton);
		}

		private void OnEnable()
		{
			bonusIcon.SetAlpha(1f);
		}
		#endregion




		#region Public methods
		/// <summary>
		/// A hidden slot keeps its previous BonusGameId. The sprite name comes from the asset
		/// number, so 7 gives bonus7.
		/// </summary>
		public void SetSprite(bool show, int assetNum)
		{
			bonusIcon.gameObject.SetActive(show);
			
			if(show)
			{
				BonusGameId = assetNum;
				
				if(assetNum > 0)
					bonusIcon.SetSprite("bonus" + assetNum);
			}
		}
		
		public void ActivateRam(bool act)
		{
			ram.SetActive(act);
			
			if(act)
			{
				// The frame is placed 0.2 and the start button 0.4 lower in z than the slot,
				// keeping their order fixed relative to it.
				Vector3 pos = this.transform.position;
				pos.z += -0.2f;
				ram.transform.position = pos;
				pos.z += -0.2f;
				startButton.transform.position = pos;
			}
		}

		public void HighlightIcon()
		{
			if(!bonusIcon.gameObject.activeSelf)
				return;
			
			LeanTween.rotateAround(bonusIcon.gameObject, -Vector3.forward, 4, 0.4f)
					.setEase(LeanTweenType.easeShake)
					.setLoopPingPong()
						.setRepeat(-1);
		}

		public void StopHighlightIcon()
		{
			LeanTween.cancel(bonusIcon.gameObject);
			bonusIcon.transform.rotation = Quaternion.identity;
		}

		public void AnimateIconAlpha(float a)
		{
			this.bonusIcon.AnimateAlpha(1, a, 0.6f);
		}
		#endregion
	}
}

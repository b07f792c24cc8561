/*
 * Shows one collection quest as a row in the quests window. Init maps a zero-based slot to a
 * machine and that machine's collection quest, and Refresh redraws the text, icon, progress and
 * buttons from the quest's state. The claim button is subscribed while the object is enabled; a
 * click marks the quest done, plays an effect, credits the reward stored by the last Refresh and
 * logs the bonus, then asks the window and this row to redraw.
 */
using SolvoTix;
using UnityEngine;
using System.Collections.Generic;
using Libs;

namespace RenteNix
{
	public class CollectionQuestItem : MonoBehaviourGM, IQuestItem
	{
		[Space(10)]
		public GameObject CFX_EffectPrefab;
		[Space(10)]
		public tk2dTextMesh description;
		public tk2dSprite machineIcon;
		[Space(10)]
		public tk2dTextMesh infoText;
		public GameObject infoDone;
		public GameObject rewards;
		[Space(10)]
		public tk2dTextMesh coins;
		public tk2dUIItem claimButton;
		[Space(10)]
		public List<tk2dSprite> icons = new List<tk2dSprite>();

		CollectionQuest cq;
		int machNumber;
		QuestsMenuWindow questWindow;
		int actualReward = 0;

		private void Start()
		{
			Assert.IsAssigned(description);
			Assert.IsAssigned(machineIcon);
			Assert.IsAssigned(infoText);
			Assert.IsAssigned(infoDone);
			Assert.IsAssigned(rewards);
			Assert.IsAssigned(coins);
			Assert.IsAssigned(claimButton);
		}

		void OnEnable()
		{
			gm.FontObserver.RegisterText(description);
			// This subscription pairs with the unsubscribe in OnDisable, so repeated enable cycles
			// do not stack handlers.
			claimButton.OnClick += ClaimReward;
		}

		void OnDisable()
		{
			// Skips the font unregistration when the GameManager singleton is already gone, for
			// example during teardown.
			if(!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(description);
			}
			claimButton.OnClick -= ClaimReward;
		}

		public string Init(QuestsMenuWindow qw, int ind)
		{
			// The slot index is zero-based while machinesInfo is read at ind + 1, so slot 0 shows
			// machine 1.
			machNumber = ind + 1;
			int assetNum = gm.machinesInfo[machNumber].assetNum;
			cq = gm.quests.collectionQuests[assetNum];

			questWindow = qw;
			
			Refresh();
			
			return cq.description;
		}

		private void Refresh()
		{
			string key = cq.description;
			// Spaces are stripped to form the translation key, so a description "Lucky Seven"
			// looks up "Collection.LuckySeven".
			key = key.Replace(" ", string.Empty);
			description.text = CTranslation.Instance.GetText("Collection." + key);

			MachineInfo mi = gm.machinesInfo[machNumber];
			machineIcon.SetSprite(mi.homeSpriteName);

			bool isClaimed = cq.RewardClaimed();
			bool isDone = cq.IsDone();

			rewards.SetActive(!isClaimed);
			infoDone.SetActive(isClaimed);

			// Claiming is offered only when the quest is done and not yet claimed.
			claimButton.gameObject.SetActive(isDone && !isClaimed);

			actualReward = cq.GetReward(0);

			// Once the quest is claimed, the coin and counter texts are hidden along with rewards
			// and keep their last values.
			if(!isClaimed)
			{
				coins.text = Utils.GetNumberWithSign(actualReward);
				infoText.text = Utils.GetNumber(cq.collected, 9) + "/" + Utils.GetNumber(cq.needed, 9);
			}

			// The first collected icons show the machine's collected sprite and the rest show the
			// background; with collected 3 and five icons, icons 0–2 are filled and 3–4 are empty.
			int collected = cq.collected;
			int ind = 0;

			foreach(var icon in icons)
			{
				icon.SetSprite(ind >= collected ? "CollBg" : "collect_mini" + cq.machineAsset);
				ind++;
			}
		}

		public void ClaimReward()
		{
			cq.SetDone();

			ShowWinEffect(coins.transform.position);

			// Credits the actualReward computed by the preceding Refresh, before the Refresh below
			// recomputes it.
			gm.IncActualCredits(actualReward);
			UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET,
			                                     (int) UserActions.BonusTypes.collection, actualReward);
			
			questWindow.RafreshTabsInfo();
			Refresh();
		}

		public void ShowWinEffect(Vector3 pos)
		{
			GameObject go = Instantiate(CFX_EffectPrefab);
			go.transform.parent = gameObject.transform;
			go.transform.rotation = Quaternion.identity;
			go.transform.Rotate(0, 180f, 0);

			// The effect is placed 2 units lower on z than the given point.
			pos.z = pos.z - 2f;
			go.transform.position = pos;

			go = null;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			questWindow = null;
			cq = null;
			CFX_EffectPrefab = null;
		}
	}
}

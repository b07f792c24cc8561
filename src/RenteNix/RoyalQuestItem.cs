using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// A royal-quest row of the quests menu: the stat's next target, the progress to it, its
	// reward and Claim once it is reached.
	public class RoyalQuestItem : MonoBehaviourGM, IQuestItem
	{
		[Space(10)]
		public GameObject CFX_EffectPrefab;
		[Space(10)]
		public tk2dTextMesh description;
		public tk2dClippedSprite progress;
		public tk2dTextMesh progressText;
		public GameObject infoDone;
		public GameObject rewards;
		[Space(10)]
		public tk2dTextMesh coins;
		public tk2dUIItem claimButton;

		RoyalQuest rq;
		QuestsMenuWindow questWindow;
		int actualReward;

		void OnEnable()
		{
			claimButton.OnClick += ClaimReward;
		}

		void OnDisable()
		{
			claimButton.OnClick -= ClaimReward;
		}

		public string Init(QuestsMenuWindow qw, int ind)
		{
			rq = gm.quests.royalQuests[ind];
			questWindow = qw;
			Refresh();
			return rq.id;
		}

		private void Refresh()
		{
			int stat = (int)gm.globalStats.GetStat(rq.statName);
			int achieved = rq.GetAchievedLevel(stat);
			bool done = rq.IsDone(achieved);
			// A done quest shows its last target; otherwise the first unclaimed one.
			int lvl = done ? rq.ClaimedLevel - 1 : rq.ClaimedLevel;
			int end = rq.GetEndValue(lvl);
			description.text = string.Format(CTranslation.Instance.GetText("Quests." + rq.statName), Utils.GetNumber(end, 9));
			description.transform.localScale = new Vector3(rq.textScale, rq.textScale, 1);
			progressText.text = Utils.GetNumber(Mathf.Min(stat, end), 9) + " / " + Utils.GetNumber(end, 9);
			progress.ClipRect = new Rect(0, 0, Mathf.Clamp01((float)stat / end), 1);
			actualReward = rq.GetReward(lvl);
			coins.text = Utils.GetNumberWithSign(actualReward);
			rewards.SetActive(!done);
			infoDone.SetActive(done);
			claimButton.gameObject.SetActive(achieved > rq.ClaimedLevel);
		}

		public void ClaimReward()
		{
			// The level is claimed before the credits, and Refresh hides the button again
			// unless a further level is reached too.
			rq.ClaimedLevel += 1;
			ShowWinEffect(coins.transform.position);
			gm.IncActualCredits(actualReward);
			UserActions.Instance.LogAction(UserActions.UserAction.BONUS_GET, (int)UserActions.BonusTypes.quest, actualReward);
			questWindow.RafreshTabsInfo();
			Refresh();
		}

		public void ShowWinEffect(Vector3 pos)
		{
			GameObject go = Instantiate(CFX_EffectPrefab);
			go.transform.parent = transform;
			pos.z -= 2f;
			go.transform.position = pos;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			questWindow = null;
			rq = null;
		}
	}
}

/*
 * Loads quest definitions from the "quests" XML config and counts pending and finished quests.
 * Quests parses three sections: royal quests bound to a global stat, in-game quest types with the
 * generation settings passed to a new InGameQuestManager, and collection quests keyed by machine
 * asset. Quest holds the per-level (end value, reward) pairs that every kind shares. Each subclass
 * adds its own attributes and the Storage key that records its claimed level.
 */
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

namespace RenteNix {
	public class Quests : ObjectGM, IXmlInfo {
		int difficultyCoeff;
		int generationTime;
		int maxNumOfQuests;
		int unlockLevel;
		public InGameQuestManager inGameQuestManager;
		public List<RoyalQuest> royalQuests = new List<RoyalQuest>();
		List<InGameQuestInfo> inGameQuestTypes = new List<InGameQuestInfo>();
		public Dictionary<int, CollectionQuest> collectionQuests = new Dictionary<int, CollectionQuest>();

		public Quests() {
		}

		public void Load() {
			var document = Utils.LoadConfigXML("quests");
			Load(document.Root);
			// The manager is built only after parsing, because it receives the parsed types and
			// settings.
			inGameQuestManager = new InGameQuestManager(inGameQuestTypes, gm, difficultyCoeff, generationTime, maxNumOfQuests, unlockLevel);
		}

		public void Load(XElement questsNode) {
			if (questsNode == null) {
				return;
			}
			var royalQuestNode = questsNode.Element("royals");
			if (royalQuestNode != null) {
				IEnumerable<XElement> royalQuestsNode = royalQuestNode.Elements("royal");
				foreach (XElement aNode in royalQuestsNode) {
					RoyalQuest q = new RoyalQuest(aNode);
					royalQuests.Add(q);
				}
			}

			var inGameNode = questsNode.Element("inGame");
			if (inGameNode != null) {
				// A missing attribute falls back to the default shown; the unlock attribute is
				// read as lower-case "unlocklevel".
				difficultyCoeff = inGameNode.IntAttribute("difficultyCoeff", 6);
				generationTime = inGameNode.IntAttribute("generationTime", 360);
				maxNumOfQuests = inGameNode.IntAttribute("maxNumOfQuests", 6);
				unlockLevel = inGameNode.IntAttribute("unlocklevel", 30);
				IEnumerable<XElement> inGameQuestsNode = inGameNode.Elements("ingamequest");
				foreach (XElement aNode in inGameQuestsNode) {
					InGameQuestInfo q = new InGameQuestInfo(aNode);
					inGameQuestTypes.Add(q);
				}
			}

			var collQuestNode = questsNode.Element("collections");
			if (collQuestNode != null) {
				IEnumerable<XElement> collectionQuestsNode = collQuestNode.Elements("collection");
				foreach (XElement aNode in collectionQuestsNode) {
					CollectionQuest q = new CollectionQuest(aNode);
					// Keyed by machineAsset; Dictionary.Add throws if two collections share an
					// asset.
					collectionQuests.Add(q.machineAsset, q);
				}
			}
		}

		public int GetNumPendingRoyalQuests() {
			int inc = 0;
			foreach (RoyalQuest q in royalQuests) {
				inc += q.GetPending(gm);
			}
			return inc;
		}

		public int GetNumPendingInGameQuests() {
			int inc = 0;
			foreach (InGameQuest q in inGameQuestManager.InGameQuests) {
				// Each done in-game quest counts once toward the pending total.
				inc += q.IsDone() ? 1 : 0;
			}
			return inc;
		}

		public int GetNumPendingCollectionlQuests() {
			int inc = 0;
			foreach (CollectionQuest c in collectionQuests.Values) {
				inc += c.GetPending(gm);
			}
			return inc;
		}

		public int GetNumPendingQuests() {
			int inc = GetNumPendingRoyalQuests();
			inc += GetNumPendingInGameQuests();
			inc += GetNumPendingCollectionlQuests();
			return inc;
		}

		/// <summary>
		/// Sums the claimed levels of royal and collection quests; in-game quests are not included.
		/// </summary>
		public int GetNumDoneQuests() {
			int inc = 0;
			foreach (RoyalQuest q in royalQuests) {
				inc += q.ClaimedLevel;
			}
			foreach (CollectionQuest c in collectionQuests.Values) {
				inc += c.ClaimedLevel;
			}
			return inc;
		}

		public void IncActualCollectionQuest(int assNum) {
			// Throws KeyNotFoundException for an asset without a collection.
			CollectionQuest c = collectionQuests[assNum];
			int val = c.collected;
			// The count stops at needed, which IsDone relies on when it tests for equality.
			if (val < c.needed) {
				c.collected += 1;
			}
		}

		public bool IsCollectionDone(int assNum) {
			CollectionQuest c = collectionQuests[assNum];
			bool isDone = c.IsDone();
			return isDone;
		}
	};

	public class Quest : ObjectGM, IXmlInfo {
		protected int claimedLevel;
		/// <summary>
		/// The index is the level: Key is the end value to reach, Value the reward.
		/// </summary>
		public List<KeyValuePair<int, ObscuredInt>> levelRewards = new List<KeyValuePair<int, ObscuredInt>>();
		public List<int> levelInfoValues = new List<int>();
		public float textScale = 0.7f;

		/// <summary>
		/// Load is virtual, so the subclass override runs here; C# field initializers run before
		/// base constructors, so subclass lists already exist.
		/// </summary>
		public Quest(XElement xel) {
			Load(xel);
		}

		public string id { get; private set; }

		public int machineAsset { get; private set; }

		public string description { get; private set; }

		public ObscuredFloat probability { get; private set; }

		public int ClaimedLevel {
			get {
				return claimedLevel;
			}
			set {
				claimedLevel = value;
				SaveInfo();
			}
		}

		public virtual void Load(XElement xel) {
			id = xel.StringAttribute("id", null);
			machineAsset = xel.IntAttribute("machineAsset", 0);

			description = xel.StringAttribute("desc", null);
			textScale = xel.FloatAttribute("sc", 0.7f);
			// prob is a percentage turned into a fraction, so prob="25" gives 0.25; without it the
			// default comes from gm.probabilities.collectionItem.
			probability = xel.FloatAttribute("prob", gm.probabilities.collectionItem * 100f) * 0.01f;
			IEnumerable<XElement> levels = xel.Elements("lvl");
			foreach (XElement aNode in levels) {
				int endValue = aNode.IntAttribute("val", 0);
				int reward = aNode.IntAttribute("reward", 0);
				int infoVal = aNode.IntAttribute("infoVal", 0);
				levelRewards.Add(new KeyValuePair<int, ObscuredInt>(endValue, reward));
				//if significant view value is not set then actual end value is used instead
				//significant view value must be lower than actual end value and must be such value, that actual end vaule / significant view value = int (in another words, if I want to check value on the screen after every change)
				if (infoVal > 0) {
					// For val 100, infoVal 25 is kept; infoVal 30 gives 100 because 100 % 30 is
					// 10, and infoVal 150 also gives 100.
					if (infoVal > endValue || endValue % infoVal != 0) {
						levelInfoValues.Add(endValue);
					} else {
						levelInfoValues.Add(infoVal);
					}
				} else {
					levelInfoValues.Add(endValue);
				}
			}
		}

		public virtual int GetInfoValue(int lvl) {
			// -1 marks a level outside the list.
			if (levelInfoValues.Count <= lvl || lvl < 0) {
				return -1;
			}
			return levelInfoValues[lvl];
		}

		public virtual int GetEndValue(int lvl) {
			return levelRewards[lvl].Key;
		}

		public virtual int GetReward(int lvl) {
			return levelRewards[lvl].Value;
		}

		public virtual void LoadInfo() {
		}

		public virtual void SaveInfo() {
		}

		/// <summary>
		/// Counts every threshold the value reaches, in any order: thresholds 10, 50, 100 and value
		/// 60 give 2.
		/// </summary>
		public virtual int GetAchievedLevel(int value) {
			int lvl = 0;
			foreach (var kvp in levelRewards) {
				if (value >= kvp.Key) {
					lvl++;
				}
			}
			return lvl;
		}

		public virtual bool IsDone(int achLvl) {
			// True only when every level is both achieved and claimed.
			return achLvl == this.claimedLevel && achLvl == levelRewards.Count;
		}

		public virtual int GetPending(GameManager gm) {
			return 0;
		}
	};

	public class RoyalQuest : Quest {
		public string statName {
			get;
			private set;
		}

		public int lastValidShowValue {
			get;
			set;
		}

		public RoyalQuest(XElement xel) : base(xel) {
		}

		public override void Load(XElement xel) {
			base.Load(xel);
			// statName is set before LoadInfo because it forms the Storage key of the claimed
			// level.
			statName = xel.StringAttribute("stat", null);
			LoadInfo();
		}

		public override void LoadInfo() {
			claimedLevel = Storage.GetInt("quest_" + statName + "_claim", 0);
		}

		public override void SaveInfo() {
			Storage.SetInt("quest_" + statName + "_claim", claimedLevel);
		}

		public override int GetPending(GameManager gm) {
			int val = (int)gm.globalStats.GetStat(statName);
			int lvl = GetAchievedLevel(val);
			// Pending is achieved levels minus claimed levels, never below zero.
			int inc = lvl - claimedLevel;
			if (inc < 0) {
				inc = 0;
			}
			return inc;
		}
	};
	/// <summary>
	/// Adds per-level lists read from the same lvl elements as levelRewards, so each index lines up
	/// with a difficulty.
	/// </summary>
	public class InGameQuestInfo : Quest {
		public string type;
		public int time = 180;
		public List<float> betCoeffs = new List<float>();
		public List<float> randCoeffs = new List<float>();
		public List<int> times = new List<int>();

		public InGameQuestInfo(XElement xel) : base(xel) {
		}

		public override void Load(XElement xel) {
			base.Load(xel);
			type = xel.StringAttribute("type", null);
			time = xel.IntAttribute("time", 180);
			IEnumerable<XElement> levels = xel.Elements("lvl");
			foreach (XElement aNode in levels) {
				int levelTime = aNode.IntAttribute("time", 0);
				// Per-level defaults: bet coefficient 0.3, random coefficient 0 (no spread in
				// GenerateEndValue) and time 0.
				float betCoeff = aNode.FloatAttribute("betCoeff", 0.3f);
				float randCoeff = aNode.FloatAttribute("randomCoeff", 0.0f);
				betCoeffs.Add(betCoeff);
				times.Add(levelTime);
				randCoeffs.Add(randCoeff);
			}
		}

		public override int GetEndValue(int lvl) {
			return levelRewards[lvl].Key;
		}

		public override int GetReward(int lvl) {
			return levelRewards[lvl].Value;
		}

		public int GetTime(int lvl) {
			return times[lvl];
		}
		public float GetBetCoeff(int lvl) {
			return betCoeffs[lvl];
		}

		public float GetRandomCoeff(int lvl) {
			return randCoeffs[lvl];
		}
	};

	public class CollectionQuest : Quest {
		public CollectionQuest(XElement xel) : base(xel) {
		}

		public char symbol { get; private set; }

		/// <summary>
		/// Read from and written to Storage on every access, keyed by machine asset.
		/// </summary>
		public int collected {
			get {
				return Storage.GetInt(string.Format("quest_coll_{0}_collected", machineAsset), 0);
			}
			set {
				Storage.SetInt(string.Format("quest_coll_{0}_collected", machineAsset), value);
			}
		}

		public int needed { get; private set; }

		public override void Load(XElement xel) {
			base.Load(xel);
			symbol = '-';
			string sgn = xel.StringAttribute("symbol", null);
			if (!string.IsNullOrEmpty(sgn)) {
				symbol = sgn[0];
			}
			// needed is the first level's end value, so a collection needs at least one lvl
			// element.
			needed = levelRewards[0].Key;
			LoadInfo();
		}

		public override void LoadInfo() {
			claimedLevel = Storage.GetInt("quest_coll_" + machineAsset + "_claim", 0);
		}

		public override void SaveInfo() {
			Storage.SetInt("quest_coll_" + machineAsset + "_claim", claimedLevel);
		}

		public bool RewardClaimed() {
			// Only the first level is used for needed, so claimed level 1 means the reward was
			// taken.
			return claimedLevel == 1;
		}

		public bool IsDone() {
			return collected == needed;
		}

		public void SetDone() {
			claimedLevel++;
			SaveInfo();
		}

		public override int GetPending(GameManager gm) {
			if (!IsDone()) {
				return 0;
			}
			// Gives 1 while a finished collection is unclaimed and 0 after SetDone.
			return 1 - claimedLevel;
		}
	};
}

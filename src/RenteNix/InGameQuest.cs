/*
 * Tracks one timed slot-machine quest tied to a machine asset. Every stat is kept in Storage under
 * keys that start with "ingamequest_" and the asset number. A quest is built in one of two ways:
 * from an asset number alone, where the stored type string picks its InGameQuestInfo from the
 * manager, or from an info and a difficulty, which loads stored values and writes generated ones
 * when the type key is missing. Subclasses set the description text and decide in
 * CheckQuestProgress when a spin increments Value. ClearStats deletes the keys and is the only
 * place the language-change handler is detached.
 */
using System;
using UnityEngine;
using SolvoTix;

namespace RenteNix {

	public class InGameQuest {
		protected int assetNumber;
		protected InGameQuestInfo questInfo;
		protected int level = 1;
		protected int difficulty;
		protected DateTime timeStarted;
		protected int value;
		protected string description;
		protected GameManager gm;
		protected int endValue;
		/// <summary>
		/// Quest duration in minutes, counted from timeStarted, as EndTime shows.
		/// </summary>
		protected int endTime;
		/// <summary>
		/// A reward multiplier, not a coin amount; GetReward scales it by the max bet of the stored
		/// level.
		/// </summary>
		protected int questReward;
		/// <summary>
		/// Both constructors set this from IsDone, so a quest already complete at load starts as
		/// shown; the symbol subclass stops counting once it is set.
		/// </summary>
		bool showed = false;
		protected int questBet;

		/// <summary>
		/// Matches the per-difficulty getters of InGameQuestInfo, so GenerateEndValue can randomise
		/// end value, time and reward in the same way.
		/// </summary>
		delegate int GetValue(int lvl);

		public InGameQuest(int assetNum, InGameQuestManager qgm, GameManager gm) {
			assetNumber = assetNum;
			this.gm = gm;
			// The type key also marks that the quest exists; its string selects the
			// InGameQuestInfo whose type matches.
			string type = Storage.GetString("ingamequest_" + assetNum, "NONE");
			questInfo = qgm.InGameQuestTypes.Find(qi => qi.type == type);
			difficulty = Storage.GetInt("ingamequest_" + assetNum + "_difficulty", 0);
			string t = Storage.GetString("ingamequest_" + assetNumber + "_timeStarted", Utils.Now().ToString());
			timeStarted = DateTime.Parse(t);
			value = Storage.GetInt("ingamequest_" + assetNumber + "_value", 0);
			level = Storage.GetInt("ingamequest_" + assetNumber + "_level", (int)this.gm.ActualLevel);
			// The default argument is evaluated before Storage.GetInt runs, so a random value is
			// drawn on every load and discarded when a stored value exists.
			endValue = Storage.GetInt("ingamequest_" + assetNumber + "_endValue", GenerateEndValue(questInfo.GetEndValue, questInfo.GetRandomCoeff(difficulty), 5));
			endTime = Storage.GetInt("ingamequest_" + assetNumber + "_endTime", GenerateEndValue(questInfo.GetTime, questInfo.GetRandomCoeff(difficulty), 5));
			questReward = Storage.GetInt("ingamequest_" + assetNumber + "_questReward", GenerateEndValue(questInfo.GetReward, questInfo.GetRandomCoeff(difficulty), 5));
			questBet = Storage.GetInt("ingamequest_" + assetNum + "_questBet", GetClosestBet((int)(this.gm.ActualMaxBet * questInfo.GetBetCoeff(difficulty))));
			showed = IsDone();
			SetDescription();
			// Keeps the description in the current language; the handler stays attached until
			// ClearStats.
			CSingleton<CTranslation>.Instance.OnLanguageChanged += UpdateDescription;
		}

		public InGameQuest(InGameQuestInfo info, int assetNumber, int difficulty, GameManager gm) {
			this.gm = gm;
			this.assetNumber = assetNumber;
			this.questInfo = info;
			// difficulty indexes the info's per-level lists, so an out-of-range value falls back
			// to the first level.
			if (difficulty >= 0 && difficulty < info.levelRewards.Count) {
				this.difficulty = difficulty;
			} else {
				this.difficulty = 0;
			}
			// LoadStatsOrCreate is virtual, so a subclass override runs here, before the subclass
			// constructor body.
			LoadStatsOrCreate();
			showed = IsDone();
			SetDescription();
			CSingleton<CTranslation>.Instance.OnLanguageChanged += UpdateDescription;
		}

		public int QuestBet {
			get {
				return questBet;
			}
		}

		public bool Showed {
			get {
				return showed;
			}
			
			set {
				showed = value;
			}
		}

		public string Description {
			get {
				return description;
			}
		}

		public int Value {
			get {
				return value;
			}
			set {
				this.value = value;
				// Each change is written to Storage at once, so progress survives a restart.
				Storage.SetInt("ingamequest_" + assetNumber + "_value", value);
			}
		}

		public DateTime TimeStarted {
			get {
				return timeStarted;
			}
		}

		public DateTime EndTime {
			get {
				return timeStarted.AddMinutes(endTime);
			}
		}

		public int Difficulty {
			get {
				return difficulty;
			}
		}

		public int AssetNumber {
			get {
				return assetNumber;
			}
		}

		public InGameQuestInfo QuestInfo {
			get {
				return questInfo;
			}
		}

		protected virtual void LoadStatsOrCreate() {
			string t = Storage.GetString("ingamequest_" + assetNumber + "_timeStarted", Utils.Now().ToString());
			timeStarted = DateTime.Parse(t);
			value = Storage.GetInt("ingamequest_" + assetNumber + "_value", 0);
			level = Storage.GetInt("ingamequest_" + assetNumber + "_level", (int)gm.ActualLevel);
			endValue = Storage.GetInt("ingamequest_" + assetNumber + "_endValue", GenerateEndValue(questInfo.GetEndValue, questInfo.GetRandomCoeff(difficulty), 5));
			endTime = Storage.GetInt("ingamequest_" + assetNumber + "_endTime", GenerateEndValue(questInfo.GetTime, questInfo.GetRandomCoeff(difficulty), 5));
			questReward = Storage.GetInt("ingamequest_" + assetNumber + "_questReward", GenerateEndValue(questInfo.GetReward, questInfo.GetRandomCoeff(difficulty), 5));
			questBet = Storage.GetInt("ingamequest_" + assetNumber + "_questBet", GetClosestBet((int)(gm.ActualMaxBet * questInfo.GetBetCoeff(difficulty))));
			// Values are read first so the generated defaults sit in the fields; CreateStats then
			// writes them only when the type key is absent, meaning the quest is new.
			if (!Storage.HasKey("ingamequest_" + assetNumber)) {
				CreateStats();
			}
		}

		protected virtual void CreateStats() {
			Storage.SetString("ingamequest_" + assetNumber, questInfo.type);
			Storage.SetInt("ingamequest_" + assetNumber + "_difficulty", difficulty);
			Storage.SetInt("ingamequest_" + assetNumber + "_level", level);
			// The start time written here comes from a fresh Utils.Now call, not from the
			// timeStarted field, and the bet is recomputed with the formula used for questBet's
			// default.
			Storage.SetString("ingamequest_" + assetNumber + "_timeStarted", Utils.Now().ToString());
			Storage.SetInt("ingamequest_" + assetNumber + "_endValue", endValue);
			Storage.SetInt("ingamequest_" + assetNumber + "_endTime", endTime);
			Storage.SetInt("ingamequest_" + assetNumber + "_questReward", questReward);
			Storage.SetInt("ingamequest_" + assetNumber + "_questBet", GetClosestBet((int)(gm.ActualMaxBet * questInfo.GetBetCoeff(difficulty))));
		}

		/// <summary>
		/// Draws a random integer around the configured value for the current difficulty. The
		/// spread is val*randomCoeff truncated, and the range is [max(val-spread,0), val+spread].
		/// The draw goes through Utils.RoundToNumber with step roundVal and is then clamped back
		/// into the range. For val 100 and coeff 0.2 the range is 80..120 with step 5; for val 3
		/// and coeff 0.5 it is 2..4, narrower than 5, so the step drops to 1.
		/// </summary>
		int GenerateEndValue(GetValue getEndValue, float randomCoeff, int roundVal) {
			int val = getEndValue(difficulty);
			randomCoeff = randomCoeff >= 0f ? randomCoeff : 0f;
			int rand = (int)((float)val * randomCoeff);
			int min = val - rand >= 0 ? val - rand : 0;
			// Integer Random.Range excludes its upper bound, hence the +1 so val+rand can be
			// drawn.
			int random = UnityEngine.Random.Range(min, val + rand + 1);
			roundVal = val + rand - min >= roundVal ? roundVal : 1;
			int ret = (int)Utils.RoundToNumber(random, roundVal);
			// Rounding can push the value outside the range, so it is clamped back in.
			if (ret < min) {
				ret = min;
			} else if (ret > val + rand) {
				ret = val + rand;
			}
			return ret;
		}

		public bool IsDone() {
			// Done as soon as Value reaches the end value; the time limit plays no part here.
			if (value >= GetEndValue()) {
				return true;
			}
			return false;
		}

		public TimeSpan GetTime() {
			// Negative once EndTime has passed.
			return EndTime.Subtract(Utils.Now());
		}

		public long GetReward() {
			// The multiplication is done in long so a large multiplier times a large bet can't
			// overflow int; the result is rounded with step 5.
			return Utils.RoundToNumber((long)questReward * (long)gm.GetOldMaxBetForLevel(level), 5L);
		}

		public virtual int GetEndValue() {
			return endValue;
		}

		/// <summary>
		/// Returns the key of gm.bets nearest to bet. On equal distance the first key met is kept,
		/// and with no keys the result stays Int32.MaxValue. For keys 10, 20, 50 and bet 32 it
		/// returns 20, at distance 12 against 18.
		/// </summary>
		protected int GetClosestBet(int bet) {
			int closest = Int32.MaxValue;
			foreach (int b in gm.bets.Keys) {
				if (Mathf.Abs(b - bet) < Mathf.Abs(closest - bet)) {
					closest = b;
				}
			}
			return closest;
		}

		protected virtual void SetDescription() {
		}

		public virtual string GetSpriteName() {
			return null;
		}

		void UpdateDescription(CTranslation trans) {
			SetDescription();
		}

		public virtual bool CheckQuestProgress(string type) {
			return false;
		}

		public virtual void CheckQuestProgress(SlotItem item, SideInfoWindow sideInfoWindow) {
		}

		public virtual char? GetSymbol() {
			return null;
		}

		/// <summary>
		/// Removes every key written by CreateStats and by Value, the type key included, so a later
		/// LoadStatsOrCreate for this asset creates fresh stats.
		/// </summary>
		public virtual void ClearStats() {
			Storage.DeleteKey("ingamequest_" + assetNumber + "_timeStarted");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_value");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_difficulty");
			Storage.DeleteKey("ingamequest_" + assetNumber);
			Storage.DeleteKey("ingamequest_" + assetNumber + "_level");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_endValue");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_endTime");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_questReward");
			Storage.DeleteKey("ingamequest_" + assetNumber + "_questBet");
			CSingleton<CTranslation>.Instance.OnLanguageChanged -= UpdateDescription;
		}
	};

	/// <summary>
	/// Counts spins of the quest's type whose bet is at least the quest bet.
	/// </summary>
	public class InGameQuestSpins : InGameQuest {

		public InGameQuestSpins(int assetNum, InGameQuestManager qgm, GameManager gm) : base(assetNum, qgm, gm) {
		}

		public InGameQuestSpins(InGameQuestInfo info, int assetNumber, int difficulty, GameManager gm) : base(info, assetNumber, difficulty, gm) {
		}

		protected override void SetDescription() {
			description = CSingleton<CTranslation>.Instance.GetText("InGameQuests." + questInfo.type, Utils.GetNumber(GetEndValue(), 9));
		}

		public override bool CheckQuestProgress(string type) {
			if (this.questInfo.type != type) {
				return false;
			}
			// Only spins at or above questBet count; the Value setter stores the new count.
			if (this.questBet <= gm.lastSpinBet) {
				Value += 1;
				return true;
			}
			return false;
		}
	};

	public class InGameQuestSymbols : InGameQuest {
		/// <summary>
		/// The target symbol, picked lazily and stored under the "_symbol" key; it is null until
		/// GetSymbol or GetSpriteName chooses one.
		/// </summary>
		char? symbolSign;

		public InGameQuestSymbols(int assetNum, InGameQuestManager qgm, GameManager gm) : base(assetNum, qgm, gm) {
			string lastSign = Storage.GetString("ingamequest_" + assetNumber + "_symbol", null);
			// Only a one-character string is accepted; anything else leaves the symbol unset.
			if (!string.IsNullOrEmpty(lastSign) && lastSign.Length == 1) {
				this.symbolSign = char.Parse(lastSign);
			}
		}

		public InGameQuestSymbols(InGameQuestInfo info, int assetNumber, int difficulty, GameManager gm) : base(info, assetNumber, difficulty, gm) {
		}

		protected override void LoadStatsOrCreate() {
			base.LoadStatsOrCreate();
			string lastSign = Storage.GetString("ingamequest_" + assetNumber + "_symbol", null);
			if (!string.IsNullOrEmpty(lastSign) && lastSign.Length == 1) {
				this.symbolSign = char.Parse(lastSign);
			}
		}

		protected override void CreateStats() {
			base.CreateStats();
			// In the info-based constructor this runs from base LoadStatsOrCreate before the
			// symbol is read, so the symbol is normally stored later by GetSymbol or
			// GetSpriteName.
			if (symbolSign != null) {
				Storage.SetString("ingamequest_" + assetNumber + "_symbol", symbolSign.Value.ToString());
			}
		}

		public override char? GetSymbol() {
			if (symbolSign != null) {
				return symbolSign;
			}
			// A symbol is drawn only when the running machine is this quest's asset; otherwise
			// null is returned and nothing is stored.
			if (gm.machine.AssetNumber == this.assetNumber) {
				int index = UnityEngine.Random.Range(0, gm.machine.BigWinItems.Count);
				symbolSign = gm.machine.BigWinItems[index];
			}
			if (symbolSign != null) {
				Storage.SetString("ingamequest_" + assetNumber + "_symbol", symbolSign.Value.ToString());
			}
			return symbolSign;
		}

		public override string GetSpriteName() {
			// Unlike GetSymbol, this draws from the asset's loaded config, so it also works while
			// a different machine is running.
			MachineConfig config = gm.LoadConfig(assetNumber);
			if (symbolSign != null) {
				return config.GetSpriteName(symbolSign.Value);
			}

			int index = UnityEngine.Random.Range(0, config.BigWinItems.Count);
			symbolSign = config.BigWinItems[index];
			Storage.SetString("ingamequest_" + assetNumber + "_symbol", symbolSign.Value.ToString());
			if (symbolSign != null) {
				return config.GetSpriteName(symbolSign.Value);
			}
			return null;
		}

		protected override void SetDescription() {
			description = CSingleton<CTranslation>.Instance.GetText("InGameQuests." + questInfo.type, Utils.GetNumber(GetEndValue(), 9));
		}

		public override void CheckQuestProgress(SlotItem item, SideInfoWindow sideInfoWindow) {
			// symbolSign.Value throws if no symbol has been chosen yet. A match counts only while
			// the quest is not shown and the spin bet reaches questBet; the item then gets a punch
			// scale tween and is sent to the side window.
			if (item.Sign == symbolSign.Value && !Showed && QuestBet <= gm.lastSpinBet) {
				Value += 1;
				LeanTween.scale(item.gameObject, new Vector3(0.5f, 0.5f, 1f), gm.machine.HighlightAnimationTime * 2f).setEase(LeanTweenType.punch);
				item.MoveToSideWindow(sideInfoWindow);
			}
		}

		public override void ClearStats() {
			base.ClearStats();
			Storage.DeleteKey("ingamequest_" + assetNumber + "_symbol");
		}
	};

	public class InGameQuestBonusGames : InGameQuest {

		public InGameQuestBonusGames(int assetNum, InGameQuestManager qgm, GameManager gm) : base(assetNum, qgm, gm) {
		}

		public InGameQuestBonusGames(InGameQuestInfo info, int assetNumber, int difficulty, GameManager gm) : base(info, assetNumber, difficulty, gm) {
		}

		protected override void LoadStatsOrCreate() {
			base.LoadStatsOrCreate();
		}

		protected override void SetDescription() {
			description = CSingleton<CTranslation>.Instance.GetText("InGameQuests." + questInfo.type, Utils.GetNumber(GetEndValue(), 9));
		}

		/// <summary>
		/// Same rule as for spins: a matching type and a spin bet at or above questBet add one to
		/// Value.
		/// </summary>
		public override bool CheckQuestProgress(string type) {
			if (this.questInfo.type != type) {
				return false;
			}
			if (this.questBet > gm.lastSpinBet) {
				return false;
			}
			Value += 1;
			return true;
		}

		public override void ClearStats() {
			base.ClearStats();
		}
	};
}

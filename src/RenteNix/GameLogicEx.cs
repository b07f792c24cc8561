/*
 * Turns per-spin odds multipliers into a shared Coefficients object that the rest of the game
 * reads through GameManager. It also picks a logic profile once, stores it in Storage, and moves
 * it to brainP or brainS after a shop purchase. Subclasses override RefreshValues and must call
 * BeginRefreshValues first and base.RefreshValues last. That way the weak-symbol tables are
 * rebuilt once, and only if a weak value changed in between. LoadGame and LoadMachine fill the
 * coefficients from the "probabilites" XML element. The constructor subscribes to ShopEvents, and
 * Free unsubscribes and drops the GameManager and coefficients references.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Xml.Linq;
using System;
using SolvoTix;

namespace RenteNix
{
    public class GameLogicEx : ProbabilityReader, IXmlInfo
    {
        /// <summary>
        /// Pre-set game logics
        /// </summary>
        public enum Logics
        {
            /// <summary>
            /// The chosen value is stored as an int under "curentLogic". brainA, brainB and brainC
            /// are only picked at random on first use, and brainP and brainS are only set after a
            /// purchase.
            /// </summary>
            brainA = 0,
            brainB = 1,
            brainC = 2,
            brainP = 3,
            brainS = 4,
        }
        /// <summary>
        /// Odds multipliers for the current spin. Changing the weak-symbol values between
        /// BeginRefreshValues and EndRefreshValues makes the weak-symbol tables rebuild once at
        /// the end.
        /// </summary>
        public class Coefficients : ProbabilityReader, IXmlInfo
        {
            /// <summary>
            /// Starts true, so the first EndRefreshValues always rebuilds the weak-symbol
            /// tables.
            /// </summary>
            public bool doRefreshWeakSymbols = true;

            /// <summary>
            /// Backing value for WeakCoefficient, compared on every set so that only a real change
            /// requests a weak-table rebuild.
            /// </summary>
            ObscuredFloat lastWeakCoefficient = 1.0f;       // in probabilites element
            ObscuredInt lastWeakSymbolsNumber = 0;      // in probabilites element
            /// <summary>
            /// A value of -1 means no override. GameLogicGame resets it to -1 on every refresh, and
            /// TheBonusStar sets a positive value.
            /// </summary>
            ObscuredFloat bonusGameCoefficientOverride = -1f;

            public Coefficients()
            {
            }
            public ObscuredFloat WinProbability
            {
                get
                {
                    // A product of the per-machine base and the refresh multiplier, for example
                    // DefaultWinProbability 0.1 with OverallWin 2.5 gives 0.25.
                    return DefaultWinProbability * OverallWin;
                }
            }

            public ObscuredFloat OverallWin
            {
                get;
                set;
            }

            public ObscuredFloat GlobalWin
            {
                get;
                set;
            }
            public ObscuredFloat WinInSpin
            {
                get;
                set;
            }
            public ObscuredFloat SpecialSymbol
            {
                get;
                set;
            }
            public ObscuredFloat WinInBonusGame
            {
                get;
                set;
            }
            public ObscuredBool WinInBonusGameMaxBonus
            {
                get;
                set;
            }
            public ObscuredFloat WeakCoefficient
            {
                get
                {
                    return lastWeakCoefficient;
                }
                set
                {
                    // Assigning the same value again leaves the flag alone, so a refresh that
                    // writes unchanged values does not rebuild the tables.
                    if (value != lastWeakCoefficient)
                        doRefreshWeakSymbols = true;
                    lastWeakCoefficient = value;
                }
            }
            public ObscuredInt WeakSymbolsNumber
            {
                get
                {
                    return lastWeakSymbolsNumber;
                }
                set
                {
                    if (value != lastWeakSymbolsNumber)
                        doRefreshWeakSymbols = true;
                    lastWeakSymbolsNumber = value;
                }
            }
            /// <summary>
            /// Per machine
            /// </summary>
            public ObscuredFloat DefaultWinProbability
            {
                get;
                private set;
            }

            public ObscuredFloat BonusGameCoefficientOverride
            {
                get { return bonusGameCoefficientOverride; }
                set
                {
                    // Every assignment, including the reset to -1 on each refresh, immediately
                    // asks the probabilities object to recompute bonus-game spins, unless no
                    // GameManager exists yet.
                    bonusGameCoefficientOverride = value;
                    if (!CSingleton<GameManager>.IsNull)
                        CSingleton<GameManager>.Instance.probabilities.RefreshBonusGameSpins();
                }
            }

            public void BeginRefreshValues()
            {
                // Clears the flag so that only weak-value changes made after this call, through
                // the two setters, trigger the rebuild in EndRefreshValues.
                doRefreshWeakSymbols = false;
            }

            public void EndRefreshValues()
            {
                // Unlike the BonusGameCoefficientOverride setter, there is no IsNull check here,
                // so a GameManager instance is expected to exist.
                if (doRefreshWeakSymbols)
                    CSingleton<GameManager>.Instance.RefreshWeakSymbolsProbabilities();
            }

            #region IXmlLoader implementation

            public void Load(XElement xel)
            {

            }

            public void LoadGame(XElement xel)
            {
                // A missing document or missing "probabilites" element leaves all earlier values
                // unchanged.
                if (xel == null)
                    return;
                XElement prob = xel.Element("probabilites");
                if (prob == null)
                    return;
                GlobalWin = LoadValue(prob, "globalWin", 100, 0.01f);
                WinInSpin = LoadValue(prob, "globalWinSpin", 100, 0.01f);
                SpecialSymbol = LoadValue(prob, "globalWinSpecial", 100, 0.01f);
                WinInBonusGame = LoadValue(prob, "globalWinBonusGame", 100, 0.01f);
                // Goes through the setter, so a new value marks the weak-symbol tables for
                // rebuild.
                WeakCoefficient = LoadValue(prob, "weakCoefficient", 10, 1);
                // The cast to int drops any fractional part of the loaded value.
                WeakSymbolsNumber = (int)LoadValue(prob, "weakSymbolsNumber", 4, 1);
                DefaultWinProbability = LoadValue(prob, "win", 10, 0.01f);

                prob = null;
            }

            public void LoadMachine(XElement xel)
            {
                if (xel == null)
                    return;
                XElement prob = xel.Element("probabilites");
                if (prob == null)
                    return;

                // The machine value replaces the per-game default only when it is positive, and it
                // is then scaled by 0.01, for example 35 becomes 0.35.
                var win = LoadValue(prob, "win", -1, 1);
                if (win > 0)
                {
                    DefaultWinProbability = win * 0.01f;
                }

                prob = null;
            }
            #endregion
        }

        #region GLOBAL VARIABLES
        protected GameManager gm;
        /// <summary>
        /// The single coefficient set that subclasses rewrite on each refresh. GameLogicSafe also
        /// writes to it through gm.gameLogic.coefficients.
        /// </summary>
        public Coefficients coefficients = new Coefficients();
        protected GameLogicSafe safesLogic = new GameLogicSafe();
        protected GameLogicSpecial specialsLogic = new GameLogicSpecial();
        #endregion

        #region SHORTCUTS
        public GameLogicEx.Logics CurentLogic
        {
            get
            {
                // The value -1 marks "not chosen yet" and triggers a one-time random choice, which
                // is then persisted.
                int logicIndex = Storage.GetInt("curentLogic", -1);
                if (logicIndex == -1)
                {
                   // The int overload of Random.Range excludes the upper bound, so values are 1 to
                   // 10. That gives brainA 10%, brainC 10% and brainB 80%.
                   int randomLogic = UnityEngine.Random.Range(1, 11);
                    if (randomLogic == 1)
                        CurentLogic = Logics.brainA;
                    else if (randomLogic == 2)
                        CurentLogic = Logics.brainC;
                    else
                        CurentLogic = Logics.brainB;
                    // Reads back the value just stored, so later calls take the persisted path.
                    return CurentLogic;
                }
                return (Logics)logicIndex;
            }

            private set
            {
                Storage.SetInt("curentLogic", (int)value);
            }
        }

        protected int NumberOfSlots
        {
            get
            {
                return gm.machine.NumberOfSlots;
            }
        }

        protected ObscuredInt ActualBet
        {
            get
            {
                return gm.ActualBet;
            }
        }

        protected ObscuredInt ActualMaxBet
        {
            get
            {
                return gm.ActualMaxBet;
            }
        }

        protected ObscuredInt ActualLevel
        {
            get
            {
                return gm.ActualLevel;
            }
        }

        protected ObscuredLong ActualCredits
        {
            get
            {
                return gm.ActualCredits;
            }
        }

        

        protected ObscuredLong LastSpinWin
        {
            get
            {
                return gm.lastSpinWin;
            }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Grabs and initialises the GameManager singleton before anything else, because the
        /// shortcut properties and refresh code dereference gm.
        /// </summary>
        protected GameLogicEx()
        {
            gm = CSingleton<GameManager>.Instance;
            gm.InitGameManager();
            coefficients.OverallWin = 1.0f;
            CSingleton<ShopEvents>.Instance.OnItemPurchasedEvent += OnItemPurchasedEvent;
        }
        #endregion

        public bool PlayerIsPayer
        {
            get
            {
                return gm.globalStats.CREDITS_BUY_MONEY > 0;
            }
        }

        public bool PlayerHasSmallCredit
        {
            get
            {
                // True when credits fall below the level's old max bet multiplied by
                // ConfigGame.smallCreditsPlayerCoef.
                return gm.ActualCredits < gm.GetOldMaxBetForLevel() * ConfigGame.smallCreditsPlayerCoef;
            }
        }

        public ObscuredFloat SpecialScatter
        {
            get { return specialsLogic.SpecialScatter; }
        }
        public ObscuredFloat CollectionItem
        {
            get { return specialsLogic.CollectionItem; }
        }

        #region HELP METHODS
        /// <summary>
        /// Runs on each shop purchase. The first purchase switches brainA, brainB or brainC to
        /// brainP or brainS with even odds, and later purchases change nothing.
        /// </summary>
        private void OnItemPurchasedEvent(string itemId, float price)
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
                Debug.Log("#### GameLogicEx OnItemPurchasedEvent, itemId: " + itemId + ", price: " + price);


            if (CurentLogic == Logics.brainP || CurentLogic == Logics.brainS)
                return;

            string oldLogic = CurentLogic.ToString();
            // Range(0, 2) returns 0 or 1, giving a 50/50 split.
            if (UnityEngine.Random.Range(0, 2) == 0)
                CurentLogic = Logics.brainP;
            else
                CurentLogic = Logics.brainS;
            string newLogic = gm.gameLogic.CurentLogic.ToString();
            {
                // Builds the analytics label from the old name plus the last letter of the new
                // one, for example "brainB" and "brainS" give "brainBS".
                var logText = oldLogic + newLogic[newLogic.Length - 1];
                Utils.GoogleAnalyticCheckStartDateHit(logText);
            }
        }
        #endregion

        #region PUBLIC METHODS
        protected void BeginRefreshValues()
        {
            coefficients.BeginRefreshValues();
        }

        /// <summary>
        /// Applied after the subclass values, so a running special game overrides them. Multiply
        /// and freespins force OverallWin to 2.5, and BlazingBitches forces the weak values to 100
        /// and 4. EndRefreshValues then rebuilds the weak tables if needed.
        /// </summary>
        public virtual void RefreshValues()
        {
            if (gm.SpecialGameMultiplyRunning)
                coefficients.OverallWin = 2.5f;
            else if (gm.SpecialGameFreespinsRunning)
                coefficients.OverallWin = 2.5f;
            else if (gm.SpecialGameBlazingBitchesRunning)
            {
                coefficients.WeakCoefficient = 100.0f;
                coefficients.WeakSymbolsNumber = 4;
            }
            coefficients.EndRefreshValues();
        }

        public void Load(XElement xel)
        {
        }

        public void LoadGame(XElement xel)
        {
            coefficients.LoadGame(xel);
        }


        public void LoadMachine(XElement xel)
        {
            coefficients.LoadMachine(xel);
        }

        public void Save()
        {

        }

        public GameSafeCombination WannaSafeCombination(out int value)
        {
            return safesLogic.WannaSafeCombination(out value);
        }

        /// <summary>
        /// After this call, gm and coefficients are null, so RefreshValues and the shortcut
        /// properties must not be used again. The unsubscribe is skipped if ShopEvents no longer
        /// exists.
        /// </summary>
        public void Free()
        {
            gm = null;
            coefficients = null;
            if (!CSingleton<ShopEvents>.IsNull)
                CSingleton<ShopEvents>.Instance.OnItemPurchasedEvent -= OnItemPurchasedEvent;
        }
        #endregion

    }
}

/*
 * Counts rewarded videos shown on the current day and saves the count, with a timestamp, under one
 * Storage key. A lazy Init loads the saved value on first use. CheckReset zeroes the counter once
 * the date moves past the stored day, so CanShowVideo compares only a same-day count with the
 * limit. IncDailyCounter resets if needed, increments and saves.
 */
using UnityEngine;
using System;

namespace RenteNix {
    public class RewardedVideoConfig : ObjectGM {
        private DateTime lastDay;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt dailyCounter = 0;
        private bool inited;

        public int DailyCounter {
            get => dailyCounter;
        }

        /// <summary>
        /// Fixed at 1000, and CanShowVideo checks against it only after a possible daily reset.
        /// </summary>
        public int DailyLimit {
            get => 1000;
        }
        public bool CanShowVideo {
            get {
                CheckReset();
                return dailyCounter < DailyLimit;
            }
        }
        public float RewardCoefficent {
            get { // ! PlayerIsPayer 200%
                return gm.gameLogic.PlayerIsPayer ? 1 : 2;
            }
        }
        public bool BoosterWanted {
            get {
                return true;
            }
        }
        private void Init() {
            if (inited)
                return;
            // Set before LoadDailyCounter because that path calls CheckReset, which calls Init
            // again, and the early return stops the recursion.
            inited = true;

            lastDay = Utils.Now();
            LoadDailyCounter();
        }
        public void IncDailyCounter() {
            Init();
            CheckReset();
            dailyCounter++;
            SaveDailyCounter();
            if (ConfigDebug.Instance.debugMode)
                Debug.Log("#### RewardedVideoConfig IncDailyCounter: day:" + lastDay.Date + ", counter: " + dailyCounter);
        }
        /// <summary>
        /// Zeroes the counter when the stored day's date differs from today's, so a count of 7
        /// saved yesterday reads as 0 today, and forceReset zeroes it regardless. Only memory
        /// changes, and the next save persists it.
        /// </summary>
        void CheckReset(bool forceReset = false) {
            Init();
            if (lastDay.Date != Utils.Now().Date || forceReset) // reset rewarded video counter
            {
                lastDay = Utils.Now();
                dailyCounter = 0;
                if (ConfigDebug.Instance.debugMode)
                    Debug.Log("#### RewardedVideoConfig CheckReset: day:" + lastDay.Date + ", counter: " + dailyCounter);
            }
        }
        void LoadDailyCounter() {
            string val = Storage.GetString("rewardedVideoCounter");
            if (!string.IsNullOrEmpty(val)) {
                if (ConfigDebug.Instance.debugMode)
                    Debug.Log("#### RewardedVideoConfig LoadDailyCounter loaded val: " + val);
                // The saved format is the count, a semicolon, then a binary DateTime, as written
                // by SaveDailyCounter. A count that fails to parse leaves dailyCounter unchanged.
                string[] sa = val.Split(';');
                int tmp = 0;
                if (int.TryParse(sa[0], out tmp))
                    dailyCounter = tmp;
                long ldt = System.Convert.ToInt64(sa[1]);
                lastDay = DateTime.FromBinary(ldt);
                if (ConfigDebug.Instance.debugMode)
                    Debug.Log("#### RewardedVideoConfig LoadDailyCounter loaded: day:" + lastDay.Date + ", counter: " + dailyCounter);
            }
            // Runs even with no saved value, so a day loaded from an earlier date is reset right
            // after loading.
            CheckReset();
            if (ConfigDebug.Instance.debugMode)
                Debug.Log("#### RewardedVideoConfig LoadDailyCounter: day:" + lastDay.Date + ", counter: " + dailyCounter);
        }
        void SaveDailyCounter() {
            Init();
            // Stores the current time rather than lastDay. In IncDailyCounter, CheckReset has just
            // moved lastDay to today, so both carry the same date.
            string val = string.Format("{0};{1}", (int)dailyCounter, Utils.Now().ToBinary().ToString());
            if (ConfigDebug.Instance.debugMode) {
                Debug.Log("#### RewardedVideoConfig SaveDailyCounter: day:" + lastDay.Date + ", counter: " + dailyCounter);
                Debug.Log("#### RewardedVideoConfig SaveDailyCounter: val:" + val);
            }
            Storage.SetString("rewardedVideoCounter", val);
        }
        string GetTimestamp(DateTime value) {
            return value.ToString("yyyyMMddHHmmssffff");
        }
    }
}

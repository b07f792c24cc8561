/*
 * Shows the chest row as a window and tracks the index of the chest the player has reached, saved
 * under a Storage key. On enable it loads the index, subscribes to AdManager's rewarded-video
 * events and fills the chests; on disable it saves the index and unsubscribes. A successful video
 * from the videoRewardBooster source credits the current chest's reward and advances the Chests
 * owner. A failed video from that source closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using SolvoTix;

namespace RenteNix {
    public class VideoRewardWindow:Window {

        [SerializeField] Chests chests;
        /// <summary>
        /// Index into treasureChests, kept in 0..5 by IncreaseChestsOpened.
        /// </summary>
        int chestsOpened;
        [SerializeField] List<TreasureChest> treasureChests;

        /// <summary>
        /// Coins spawn in the next chest only after the show animation has finished.
        /// </summary>
        public override void OnShowWindowEnd() {
            base.OnShowWindowEnd();            
            chests.SpawnCoinsInNextChest();
        }

        public override void OnEnable() {            
            base.OnEnable();

            chestsOpened = Storage.GetInt ("videoRewardChestShowNumber");

            // A stored 6 is read as a wrap back to the first chest.
            if(chestsOpened == 6) {
                chestsOpened = 0;
            }            

            AdManager.Instance.OnRewardVideoSucces += OnRewardVideoSuccess;
            AdManager.Instance.OnRewardVideoFailed += OnRewardVideoFailed;

            chests.FillChests(chestsOpened);          
        }

        public override void OnDisable() {
            // Saves progress on disable as well as on each increment, so the index survives
            // sessions.
            Storage.SetInt("videoRewardChestShowNumber", chestsOpened);

            // Unsubscribing is skipped when AdManager reports null, so Instance is not touched
            // then.
            if (!AdManager.IsNull) {
                AdManager.Instance.OnRewardVideoSucces -= OnRewardVideoSuccess;
                AdManager.Instance.OnRewardVideoFailed -= OnRewardVideoFailed;
            }
            base.OnDisable();
        }

        public int ReturnChestsOpened() {
            return chestsOpened;
        }

        public void ShowVideo() {
            if(AdManager.Instance.IsRewardedVideoAvailable()) {
                AdManager.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.videoRewardBooster);
            } else {
                HideWindow();
            }
        }

        public override void HideWindow() {
            base.HideWindow();            
            LeanTween.dispatchEvent(1);
        }

        void Deactivate() {
            gameObject.SetActive(false);
        }

        void OnRewardVideoSuccess(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
            // The ad events are shared, so videos started from other sources are ignored.
            if (source != AdManager.RewardedVideoSource.videoRewardBooster) {
                return;
            }
            // The reward is read at chestsOpened, so that index must lie within treasureChests.
            AddCoins(treasureChests[chestsOpened].GetReward());
            chests.SpawnCoinsInNextChest();
            chests.EnableNextChest();
        }

        void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
            if (source != AdManager.RewardedVideoSource.videoRewardBooster) {
                return;
            }
            HideWindow();
        }

        /// <summary>
        /// Credits go to the inherited machine if set, otherwise to a HomeController found by tag.
        /// If neither exists, no credits are added.
        /// </summary>
        public void AddCoins(int reward) {
            if(machine != null) {
                machine.AddCredits(reward, false);
            } else {
                HomeController homeController = Utils.FindComponentByObjectTag<HomeController>("homeController");
                if(homeController) {
                    homeController.AddCredits(reward, false, true);
                }
            }
        }

        public void IncreaseChestsOpened() {
            // Example: 5 becomes 6, wraps to 0, and is saved at once.
            chestsOpened++;
            if (chestsOpened > 5) {
                chestsOpened = 0;
            }
            Storage.SetInt("videoRewardChestShowNumber", chestsOpened);
        }
    }
}

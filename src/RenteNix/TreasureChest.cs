/*
 * Drives one reward chest's visuals. ActivateChest picks a layout from the opened and to-claim
 * flags. Coroutines and LeanTween tweens then fade a light sprite, pulse the chest's scale, reveal
 * a claim button once a rewarded video is ready, and hand control back to the Chests owner through
 * EnableNextChest. The flags are set from outside through SetAlreadyOpened and SetChestToClaim and
 * are cleared in OnDisable, so they must be set again before each activation. The first chest
 * opens itself on a timer without a video, and the last chest hides its reward until it is
 * revealed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolvoTix;

namespace RenteNix {
    public class TreasureChest :MonoBehaviour {

        /// <summary>
        /// Set only by SetReward and read back unchanged by both GetReward and ReturnReward.
        /// </summary>
        int reward;
        [SerializeField] tk2dSprite light;
        [SerializeField] GameObject gold;
        [SerializeField] GameObject chestLock;
        [SerializeField] GameObject coverUp;
        [SerializeField] GameObject coverDown;
        [SerializeField] GameObject claimButton;
        [SerializeField] GameObject nike;
        [SerializeField] Chests chests;
        [SerializeField] VideoRewardWindow videoRewardBooster;
        [SerializeField] tk2dTextMesh winValueText;
        [SerializeField] bool firstTreasure;
        [SerializeField] bool lastTreasure;
        [SerializeField] GameObject CFX_EffectPrefab;

        /// <summary>
        /// Both flags are cleared in OnDisable, so they only hold for the activation that follows
        /// the setter calls.
        /// </summary>
        bool chestToClaim;
        bool alreadyOpened;
        /// <summary>
        /// Scratch value reused by SetAlpha.
        /// </summary>
        Color color;
        /// <summary>
        /// Loop condition of Pulse, so clearing it stops the pulsing after the current cycle.
        /// </summary>
        bool chestEnabled;

        public void ActivateChest() {

            if (!firstTreasure)
                claimButton.SetActive(false);

            // Neither flag set: the chest is locked with its cover down. For the first chest,
            // Enable opens it 1.5 s later, DisableLater fades the light at 2.5 s, and the nike
            // object appears at 3.0 s.
            if(!alreadyOpened && !chestToClaim) {
                InitializeComponents(false, false, false, false, true);
                if(firstTreasure) {
                    chestEnabled = true;  
                }
                if(firstTreasure) {
                    StartCoroutine(Enable());
                    StartCoroutine(DisableLater());
                }
            } else if(alreadyOpened && !chestToClaim) {
                // Already opened: cover up, nike shown, no gold and no tweens.
                InitializeComponents(false, false, true, true, false);
            } else if(chestToClaim) {
                // To claim: gold and open cover are shown and chestEnabled is set, but no pulse
                // starts from this branch.
                InitializeComponents(true, true, true, false, false);
                StartCoroutine(EnableClaimButton());
                
                if(firstTreasure) {
                    claimButton.SetActive(false);
                    StartCoroutine(EnableChestWithDelay());
                }

                // The last chest replaces the "???" from SetReward with the real number.
                if(lastTreasure) { 
                    winValueText.text = Utils.GetNumber(reward);
                }
            }
        }

        /// <summary>
        /// CoverUp drives both cover objects, so exactly one of them is active, and the value text
        /// is always shown.
        /// </summary>
        void InitializeComponents(bool ChestEnabled, bool Gold, bool CoverUp, bool Nike, bool ChestLock) {
            chestEnabled = ChestEnabled;
            gold.SetActive(Gold);
            coverUp.SetActive(CoverUp);
            coverDown.SetActive(!CoverUp);       
            nike.SetActive(Nike);
            chestLock.SetActive(ChestLock);
            winValueText.SetActive(true);
        }

        public void Show() {   
            StartCoroutine(Enable());           
        }

        IEnumerator DisableLater() {
            yield return new WaitForSeconds(2.5f);
            SetChestWithdrawed();
        }

        IEnumerator EnableChestWithDelay() {
            yield return new WaitForSeconds(1f);
            chests.EnableNextChest();
        }

        /// <summary>
        /// Fades the light from alpha 0 to 1 over 0.3 s, then starts polling for the claim button.
        /// </summary>
        void LightUp() {
            LeanTween.value(gameObject, (float alphaValue) => {
                SetAlpha(alphaValue);
            }, 0f, 1f, .3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
                StartEnablingClaimButton();
            });
        }

        void StartEnablingClaimButton() {
            StartCoroutine(EnableClaimButton());
        }

        /// <summary>
        /// Checks every 0.5 s, up to 7 times (3.5 s). Once a video is available it shows the button
        /// (never for the first chest) and stops; if none appears, the window is hidden.
        /// </summary>
        IEnumerator EnableClaimButton() {
            for(int i=0; i<7; i++) {
                yield return new WaitForSeconds(.5f);
                if(AdManager.Instance.IsRewardedVideoAvailable()) {
                    if(!firstTreasure) {
                        claimButton.SetActive(true);
                    }
                    yield break;
                }
            }
            videoRewardBooster.HideWindow();
        }

        /// <summary>
        /// Color is a struct, so it is copied, changed and written back.
        /// </summary>
        void SetAlpha(float alphaValue) {
            color = light.color;
            color.a = alphaValue;
            light.color = color;
        }

        /// <summary>
        /// Clearing chestEnabled ends Pulse, and the first chest claims without a video.
        /// </summary>
        public void GetBonus() {
            chestEnabled = false;            
            claimButton.SetActive(false);
            if(!firstTreasure) {
                videoRewardBooster.ShowVideo();
            }
        }

        /// <summary>
        /// Pulse is started after chestEnabled is set here, so the chest pulses until GetBonus.
        /// </summary>
        public IEnumerator Enable() {            
            yield return new WaitForSeconds(1.5f);

            LightUp();
            chestEnabled = true;
            gold.SetActive(true);
            chestLock.SetActive(false);
            coverUp.SetActive(true);
            coverDown.SetActive(false);
           
            chestLock.SetActive(false);
            StartCoroutine(Pulse());

            // The first chest has no claim step: its gold is hidden and the next chest is enabled
            // at once.
            if(firstTreasure) {
                if(claimButton != null) {
                    claimButton.SetActive(false);
                }
                gold.SetActive(false);
                chests.EnableNextChest();            
            }

            if(lastTreasure) {
                winValueText.text = Utils.GetNumber(reward);
            }
        }

        /// <summary>
        /// The light fades from 1 to 0 over 0.6 s while the nike object appears after 0.5 s.
        /// </summary>
        public void SetChestWithdrawed() {
            StartCoroutine(ShowNikeWithDelay());
            LeanTween.value(gameObject, (float alphaValue) => {
                SetAlpha(alphaValue);
            }, 1f, 0f, .6f).setEase(LeanTweenType.easeInOutQuad);
        }

        IEnumerator ShowNikeWithDelay() {
            yield return new WaitForSeconds(.5f);            
            nike.SetActive(true);
        }

        /// <summary>
        /// Each cycle scales from 1 to 1.1 in 0.3 s, then back to 1 after a 0.3 s delay, and waits
        /// 1.2 s. That gives a 0.6 s pulse followed by 0.6 s of rest.
        /// </summary>
        IEnumerator Pulse() {       
           while (chestEnabled) {          
               LeanTween.value(gameObject, (float PulseAmount) => {              
                   SetScale(PulseAmount);
               }, 1f, 1.1f, .3f).setEase(LeanTweenType.easeInOutQuad);

               LeanTween.value(gameObject, (float PulseAmount) => {          
                   SetScale(PulseAmount);
               }, 1.1f, 1f, .3f).setDelay(.3f).setEase(LeanTweenType.easeInOutQuad);

               yield return new WaitForSeconds(1.2f);
           }
        }

        void SetScale(float PulseAmount) {
            // Only x and y change, and z is kept.
            gameObject.transform.localScale = new Vector3(PulseAmount, PulseAmount, gameObject.transform.localScale.z);
        }

        public void SpawnCoins() {    
            gold.SetActive(false);      
            // The effect is parented to the open cover, placed 0.2 in front on local z, and turned
            // 180 degrees about Y.
            GameObject instance = Instantiate(CFX_EffectPrefab);
            instance.transform.parent = coverUp.transform;
            instance.transform.localPosition = new Vector3(0, 0, -.2f);
            instance.transform.rotation = Quaternion.identity;
            instance.transform.Rotate(0, 180, 0);

            // The last chest closes the window 1.6 s after its coins appear.
            if(lastTreasure) {
                StartCoroutine(HideWindowLater());
            }
        }

        IEnumerator HideWindowLater() {
            yield return new WaitForSeconds(1.6f);
            videoRewardBooster.HideWindow();
        }

        public void SetReward(int pValue) {
            reward = pValue;
            if(!lastTreasure) {
                winValueText.text = Utils.GetNumber(reward);
            } else {
                winValueText.text = "???";
            }
        }

        public int GetReward() {
            return reward;
        }

        public void SetAlreadyOpened() {
            alreadyOpened = true;
        }

        public void SetChestToClaim() {
            chestToClaim = true;
        }

        /// <summary>
        /// The chest starts locked on its next activation unless the flags are set again.
        /// </summary>
        void OnDisable() {
            chestToClaim = false;
            alreadyOpened = false;
        }

        public void SetFirstChest(bool pFirstChest) {
            firstTreasure = pFirstChest;
        }

        public int ReturnReward() {
            return reward;
        }
    }
}

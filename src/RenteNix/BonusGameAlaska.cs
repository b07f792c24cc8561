/*
 * Customizes the hunt bonus game for one variant. Awake records the gun's starting world and local
 * positions and sets the slot offset, and Start hides the shot sprite. GetItemInfo makes
 * higher-tier symbols move faster and appear less often. Show runs the opening tweens of the info
 * panels, and CheckSimulation runs when the last one finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;

namespace RenteNix {
    public class BonusGameAlaska : BonusGameHunt {
        [Header("Bonus Game Alaska")]
        public tk2dSprite shot;

        Vector3 originalGunPosition;
        Vector3 originalGunLocalPosition;

        public override void Awake() {
            base.Awake();
            Libs.Assert.IsAssigned(shot);

            originalGunPosition = gun.transform.position;
            originalGunLocalPosition = gun.transform.localPosition;
            // Set after base.Awake, so this value replaces any offset the base setup assigned.
            slotsOffset = -100f;
        }
        public override void Start() {
            base.Start();
            shot.Deactivate();
        }

        /// <summary>
        /// Empty override, so calls to SetHidden do nothing in this game.
        /// </summary>
        protected override void SetHidden() {
        }

        /// <summary>
        /// Static, so the tier table is built once on the first lookup and is shared by every
        /// instance.
        /// </summary>
        static Dictionary<string, int> symbolTiers;

        protected override ItemInfo GetItemInfo(SlotItemInfo slotItemInfo) {
            var info = base.GetItemInfo(slotItemInfo);
            if (slotItemInfo.spriteName != null) {
                if (symbolTiers == null) {
                    symbolTiers = new Dictionary<string, int>(10) {
                        { "9", 0 },
                        { "10", 0 },
                        { "J", 0 },
                        { "Q", 0 },
                        { "K", 1 },
                        { "A", 1 },
                        { "Eagle", 1 },
                        { "Wolf", 1 },
                        { "Bear", 2 },
                        { "Hunter", 2 }
                    };
                }
                // Tier 0, and sprite names missing from the table, keep the base values. Tier 1
                // sets moveTime to 0.4 and scales probability by 0.8, and tier 2 sets 0.35 and
                // 0.7, so a base probability of 0.5 becomes 0.4 or 0.35.
                if (symbolTiers.TryGetValue(slotItemInfo.spriteName, out var tier)) {
                    switch (tier) {
                        case 0:
                            break;
                        case 1:
                            info.moveTime = 0.4f;
                            info.probability *= 0.8f;
                            break;
                        case 2:
                            info.moveTime = 0.35f;
                            info.probability *= 0.7f;
                            break;
                    }
                }
            }
            return info;
        }

        protected override void Show(bool show, Action OnEnd) {
            if (show) {
                // With animationTime 0.5, info1 and info2 start after 0.5, infoArrows after 0.8
                // and info3 after 0.75.
                float delay = animationTime;

                OnWindowActionEnd(); // show hot items only when window is ready;

                LeanTween.moveLocalY(infoArrows, 0f, animationTime).
                    setEase(LeanTweenType.easeInOutQuad).
                    setDelay(delay + 0.3f);
                LeanTween.moveLocalX(info1, -366f, animationTime).
                    setEase(LeanTweenType.easeInOutQuad).
                    setDelay(delay);
                LeanTween.moveLocalX(info2, 366f, animationTime).
                    setEase(LeanTweenType.easeInOutQuad).
                    setDelay(delay);
                LeanTween.moveLocalY(info3, -630f, animationTime).
                    setEase(LeanTweenType.easeInOutQuad).
                    setDelay(delay * 2 - 0.25f).
                    setOnComplete(CheckSimulation);

                // Cleared right after being invoked, so the callback runs only once per show.
                OnWindowActionEnd = null;
            } else {
                // Hiding plays no animation and only reports completion, while showing never calls
                // OnEnd.
                OnEnd?.Invoke();
            }
        }
    }
}

/*
 * Runs an action after a delay, optionally repeating, as a coroutine on a MonoBehaviour. Each
 * Timer overload starts Invoker and returns the same enumerator, which StopTimer needs to stop it.
 */
using System;
using System.Collections;

using UnityEngine;

namespace SolvoTix {
    public static class CTimerExtensionsForMonoBehaviour {
        /// <summary>
        /// Time is summed from frame deltas, so each wait ends on a frame after the sum reaches it.
        /// The action runs once after pDelay, then once per pPause until pCount runs are done, or
        /// forever when pInfinite is set. With delay 1, count 3 and pause 0.5, it runs three times,
        /// roughly at 1, 1.5 and 2 seconds.
        /// </summary>
        private static IEnumerator Invoker(Action pAction, float pDelay, int pCount,
        float pPause, bool pUseTimeScale, bool pInfinite) {
            float currentTimer = 0;

            while (currentTimer < pDelay) {
                currentTimer += GetDeltaTime(pUseTimeScale);
                yield return null;
            }

            pAction();
            pCount--;
            currentTimer = 0;

            while (pCount > 0 || pInfinite) {
                if (currentTimer < pPause) {
                    currentTimer += GetDeltaTime(pUseTimeScale);
                } else {
                    pCount--;
                    currentTimer = 0;
                    pAction();
                }

                yield return null;
            }
        }

        private static float GetDeltaTime(bool pUseTimeScale) {
            // Scaled time stops while Time.timeScale is 0; unscaled time keeps running.
            return pUseTimeScale == true ? Time.deltaTime : Time.unscaledDeltaTime;
        }

        public static IEnumerator Timer(this MonoBehaviour pMono, Action pDelegate,
        float pDelay, bool pUseTimeScale = true) {
            var enumerator = Invoker(pDelegate, pDelay, 1, 0, pUseTimeScale, false);
            pMono.StartCoroutine(enumerator);
            return enumerator;
        }

        public static IEnumerator Timer(this MonoBehaviour pMono, Action pDelegate,
        float pDelay, int pCount, float pPause, bool pUseTimeScale = true) {
            var enumerator = Invoker(pDelegate, pDelay, pCount, pPause, pUseTimeScale, false);
            pMono.StartCoroutine(enumerator);
            return enumerator;
        }

        public static IEnumerator Timer(this MonoBehaviour pMono, Action pDelegate,
        float pDelay, float pPause, bool pUseTimeScale = true) {
            var enumerator = Invoker(pDelegate, pDelay, 0, pPause, pUseTimeScale, true);
            pMono.StartCoroutine(enumerator);
            return enumerator;
        }

        public static void StopTimer(this MonoBehaviour pMono, IEnumerator pDelegate) {
            pMono.StopCoroutine(pDelegate);
        }
    }
}
